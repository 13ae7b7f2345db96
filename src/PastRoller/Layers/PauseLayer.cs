using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.Layers
{
    /// <summary>
    /// Layer that holds the pause menu and sends resume, retry and return-to-menu choices to
    /// PlayGameState.
    /// </summary>
    public class PauseLayer : Layer
    {
        private readonly UI.PauseMenu _pauseMenu;

        public PauseLayer(GameState gameState)
            : base(gameState)
        {
            // The menu is preloaded now but added to the GUI manager only when the game state
            // finishes loading.
            _pauseMenu = new UI.PauseMenu { IsVisible = false };
            _pauseMenu.ResumeClicked += OnContinueButtonClicked;
            _pauseMenu.MainMenuClicked += OnReturnToMainMenuButtonClicked;
            _pauseMenu.RetryClicked += OnTryAgainButtonClicked;

            //local loading
            GameState.PreLoad(_pauseMenu);
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        private void ResetEvents()
        {
            _pauseMenu.ResumeClicked -= OnContinueButtonClicked;
            _pauseMenu.MainMenuClicked -= OnReturnToMainMenuButtonClicked;
            _pauseMenu.RetryClicked -= OnTryAgainButtonClicked;
        }

        /// <summary>
        /// Activate and Deactivate both return early when already in the requested state, so
        /// repeated calls do nothing.
        /// </summary>
        public void Activate()
        {
            if (_pauseMenu.IsVisible) return;

            _pauseMenu.IsVisible = true;
            _pauseMenu.SetFocus();
        }

        public void Deactivate()
        {
            if (!_pauseMenu.IsVisible) return;

            _pauseMenu.LoseFocus();
            _pauseMenu.IsVisible = false;
        }

        private void OnContinueButtonClicked(object sender, EventArgs e)
        {
            ((PlayGameState)GameState).HidePauseMenu();
        }

        private void OnTryAgainButtonClicked(object sender, EventArgs e)
        {
            Deactivate();
            ((PlayGameState)GameState).OnTryAgain();
        }

        private void OnReturnToMainMenuButtonClicked(object sender, EventArgs e)
        {
            // Handlers are detached before leaving so a second click during the transition cannot
            // fire again.
            ResetEvents();
            Deactivate();

            ((PlayGameState)GameState).OnReturnToMainMenu();
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            // Unsubscribes first so the screen is added only once even if loading completes again.
            GameState.LoadingCompleted -= this.OnGameStateLoadingCompleted;

            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pauseMenu);
        }
    }
}
