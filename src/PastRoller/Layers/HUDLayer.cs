/*
 * Wraps the HUD menu. The layer creates it, preloads it with the game state and adds it to the GUI
 * manager once loading completes, then passes every activate and deactivate request straight to
 * it. On each drawn frame the layer advances the menu with that frame's GameTime.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using PastRoller.SceneEntities;

namespace PastRoller.Layers
{
    /// <summary>
    /// Layer that holds the in-game HUD menu, forwards PlayGameState's requests to it and keeps it
    /// in step with the player every frame.
    /// </summary>
    public class HUDLayer : Layer
    {
        private readonly UI.HUDMenu _hudMenu;

        public HUDLayer(GameState gameState)
            : base(gameState)
        {
            _hudMenu = new UI.HUDMenu();

            GameState.PreLoad(_hudMenu);
            // The screen is not added here but in OnGameStateLoadingCompleted, after the preloaded
            // menu is ready.
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        /// <summary>
        /// These flags read the menu's state on each access rather than a copy kept by the layer.
        /// </summary>
        public bool LevelTitleActivated { get { return _hudMenu.LevelTitleActivated; } }
        public bool ScoringActivated { get { return _hudMenu.ScoringActivated; } }
        public bool NarrationActivated { get { return _hudMenu.NarrationActivated; } }

        public void ActivateHUD()
        {
            _hudMenu.ActivateHUD();
        }

        public void ActivateLevelTitle()
        {
            _hudMenu.ActivateLevelTitle();
        }

        public void ActivateNarrationStartImage(int life)
        {
            _hudMenu.ActivateNarrationStartImage(life);
        }

        public void ActivateScoring()
        {
            _hudMenu.ActivateScoring();
        }

        public void ActivateLivePoints(float multiplier, int livePoints)
        {
            _hudMenu.ActivateLivePoints(multiplier, livePoints);
        }

        public void ActivateNewRecord()
        {
            _hudMenu.ActivateNewRecord();
        }

        public void ActivateFeed(Marker.MarkerState markerState)
        {
            _hudMenu.ActivateFeed(markerState);
        }

        public void ActivateControllerLocked()
        {
            _hudMenu.ActivateControllerLocked();
        }

        public void DeactivateControllerLocked()
        {
            _hudMenu.DeactivateControllerLocked();
        }

        /// <summary>
        /// Hides every element of the HUD.
        /// </summary>
        public void Deactivate()
        {
            _hudMenu.HideAll();
        }

        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            // This is the only place the layer advances the menu, and it runs after the base
            // BeginDraw in the same frame.
            _hudMenu.UpdateMenu(gameTime);
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            // The handler unsubscribes itself so the screen is added to the GUI manager once, even
            // if loading completes again.
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;

            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_hudMenu);
        }
    }
}
