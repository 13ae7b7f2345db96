/*
 * Builds the game-over screen: a background image with RETRY and MENU buttons beneath it, whose
 * clicks are forwarded as this screen's own events. All three elements start hidden and become
 * visible only in LoadContent, after they are registered with the content catalogue. Refresh reads
 * the background texture's size, so it needs that texture loaded; it centers the image in the
 * viewport and aligns both buttons 30 pixels in from the image's left edge.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.UI
{
    public sealed class GameOverMenu : Screen, IContentHost
    {
        #region Fields

        private readonly Image _backgroundImage;
        /// <summary>
        /// Only Y is fixed here (RETRY at 300, MENU at 340); X is assigned in Refresh from the
        /// background's centered position.
        /// </summary>
        private readonly MenuButton _mainMenuButton, _retryButton;

        #endregion

        #region Public API

        #region Creation

        public GameOverMenu()
            : base(true, true, GameApplication.PlayerInput)
        {
            _backgroundImage = new Image("Textures/UI/LannoRix_GameOver") { IsVisible = false };
            _retryButton = new MenuButton("RETRY", false) { IsVisible = false, Y = 300 };
            _retryButton.Clicked += OnRetryClicked;
            _mainMenuButton = new MenuButton("MENU", false) { IsVisible = false, Y = 340 };
            _mainMenuButton.Clicked += OnMainMenuClicked;

            Add(_backgroundImage);
            Add(_retryButton);
            Add(_mainMenuButton);
        }

        #endregion
        #region Events

        public event EventHandler MainMenuClicked;
        public event EventHandler RetryClicked;


        #endregion
        #region Update and Draw

        private void OnMainMenuClicked(object sender, EventArgs e)
        {
            // Unsubscribing makes this a one-shot handler, so later clicks on the MENU button no
            // longer raise MainMenuClicked.
            _mainMenuButton.Clicked -= OnMainMenuClicked;
            if (MainMenuClicked != null)
                MainMenuClicked(this, EventArgs.Empty);
        }

        private void OnRetryClicked(object sender, EventArgs e)
        {
            if (RetryClicked != null)
                RetryClicked(this, EventArgs.Empty);
        }

        public override void Refresh(GraphicsDevice device)
        {
            Viewport vp = device.Viewport;

            // With a 1280-wide viewport and an 800-wide texture, x = 640 - 400 = 240, so the image
            // spans 240 to 1040.
            int x = vp.Width/2 - _backgroundImage.Texture.Width/2;
            _backgroundImage.X = x;
            _backgroundImage.Y = device.Viewport.Height/2 - _backgroundImage.Texture.Height/2;
            // Continuing the example, both buttons get X = 270, indented from the image's left
            // edge.
            x += 30;

            _mainMenuButton.X = x;
            _retryButton.X = x;

        }
        #endregion

        #region Content Loading and Unloading

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_backgroundImage);
            catalogue.Add(_retryButton);
            catalogue.Add(_mainMenuButton);

            _backgroundImage.IsVisible = true;
            _mainMenuButton.IsVisible = true;
            _retryButton.IsVisible = true;
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion
        #endregion

        #region Private Methods

        #endregion
    }
}
