/*
 * Wraps an XboxTrialMenu screen for a game state. The menu is created hidden, added to the content
 * catalogue in LoadContent and added to the GUI manager once the state finishes loading. Activate
 * and Deactivate fade its Alpha over 0.5 s; focus is given after the fade-in ends and removed
 * before the fade-out begins. Cancelling a purchase returns to the main menu, and completing one
 * moves a narration state to its next level.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework.Content;
using PastRoller.Game;
using PastRoller.UI;
using Application = Indiefreaks.Xna.Core.Application;

namespace PastRoller.Layers
{
	public class TrialLayer : Layer, IContentHost
	{
		private readonly XboxTrialMenu _trialMenu;

		public TrialLayer(GameState gameState) : base(gameState)
		{
			_trialMenu = new XboxTrialMenu { IsVisible = false };
			_trialMenu.PurchaseCancelled += OnPurchaseCancelled;
			_trialMenu.PurchaseCompleted += OnPurchaseCompleted;

			// The handler unsubscribes itself, so the screen is added to the GUI manager only
			// once.
			GameState.LoadingCompleted += OnGameStateLoadingComplete;
		}

		private void ResetEvents()
		{
			_trialMenu.PurchaseCancelled -= OnPurchaseCancelled;
			_trialMenu.PurchaseCompleted -= OnPurchaseCompleted;
		}

		public void Activate()
		{
			_trialMenu.Alpha = 0f;
			_trialMenu.IsVisible = true;

			Interpolator.Create(0f, 1f, 0.5f,
				step => { _trialMenu.Alpha = step.Value; },
				completed => { _trialMenu.SetFocus(); }
			);
		}

		public void Deactivate()
		{
			_trialMenu.Alpha = 1f;
			_trialMenu.LoseFocus();

			Interpolator.Create(1f, 0f, 0.5f,
				step => { _trialMenu.Alpha = step.Value; },
				completed => { _trialMenu.IsVisible = false; }
			);
		}

		private void OnPurchaseCancelled(object sender, EventArgs e)
		{
			Deactivate();
            if (GameState is BaseGameState)
            ((BaseGameState)GameState).OnReturnToMainMenu();
		}

		private void OnPurchaseCompleted(object sender, EventArgs e)
		{
			// Detaching both purchase handlers first stops later events from this menu from
			// repeating these steps.
			ResetEvents();
			Deactivate();
		    if (GameState is NarrationGameState)
		    {
                ((NarrationGameState)GameState).HideTrialMenu();
                ((NarrationGameState)GameState).OnNextLevel();
		    }
		}

		private void OnGameStateLoadingComplete(object sender, EventArgs e)
		{
			GameState.LoadingCompleted -= OnGameStateLoadingComplete;
			Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_trialMenu);
		}

		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			catalogue.Add(_trialMenu);
		}

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}
	}
}
