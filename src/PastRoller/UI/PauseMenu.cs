/*
 * Builds a pause screen with a background image and three stacked buttons, and re-raises their
 * clicks as ResumeClicked, RetryClicked and MainMenuClicked for the owner to handle. Every element
 * starts hidden and is shown only after LoadContent has added it to the content catalogue. Refresh
 * centres the image on the viewport and lines the buttons up just inside its left edge.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.UI
{
    public sealed class PauseMenu : Screen, IContentHost
    {
        public event EventHandler ResumeClicked;
        public event EventHandler MainMenuClicked;
        public event EventHandler RetryClicked;

        private readonly Image _backgroundImage;
        private readonly MenuButton _resumeButton;
        private readonly MenuButton _mainMenuButton;
        private readonly MenuButton _retryButton;

        public PauseMenu()
            : base(true, true, GameApplication.PlayerInput)
        {
            _backgroundImage = new Image("Textures/UI/LannoRix_Pause") { IsVisible = false };

            // The buttons sit 40 units apart vertically: resume at 300, retry at 340 and menu at
            // 380. Their X positions are set later in Refresh.
            _resumeButton = new MenuButton("RESUME", false)
            {
                IsVisible = false,
                Y = 300
            };
            _resumeButton.Clicked += OnResumeClicked;

            _retryButton = new MenuButton("RETRY", false)
            {
                IsVisible = false,
                Y = 340
            };
            _retryButton.Clicked += OnRetryClicked;


            _mainMenuButton = new MenuButton("MENU", false)
            {
                IsVisible = false,
                Y = 380
            };
            _mainMenuButton.Clicked += OnMainMenuClicked;

            Add(_backgroundImage);
            Add(_resumeButton);
            Add(_retryButton);
            Add(_mainMenuButton);
        }

        ~PauseMenu()
        {
            _resumeButton.Clicked -= OnResumeClicked;
            _mainMenuButton.Clicked -= OnMainMenuClicked;
            _retryButton.Clicked -= OnRetryClicked;
        }

        private void OnResumeClicked(object sender, EventArgs e)
        {
            if(ResumeClicked != null)
            ResumeClicked(this, EventArgs.Empty);
        }

        private void OnMainMenuClicked(object sender, EventArgs e)
        {
            // The handler removes itself first, so any later menu click on this instance raises
            // nothing.
            _mainMenuButton.Clicked -= OnMainMenuClicked;
            if(MainMenuClicked != null)
            MainMenuClicked(this, EventArgs.Empty);
        }

        private void OnRetryClicked(object sender, EventArgs e)
        {
            if(RetryClicked != null)
            RetryClicked(this, EventArgs.Empty);
        }

        public override void Refresh(GraphicsDevice device)
        {
            // Example: a 1280-wide viewport and a 600-wide texture give x = 640 - 300 = 340, and
            // the buttons get 370. This reads the texture's size, so the image needs its texture
            // when Refresh runs.
            var x = device.Viewport.Width / 2 - _backgroundImage.Texture.Width / 2;
            _backgroundImage.X = x;
            _backgroundImage.Y = device.Viewport.Height / 2 - _backgroundImage.Texture.Height / 2;

            x += 30;
            _resumeButton.X = x;
            _mainMenuButton.X = x;
            _retryButton.X = x;
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_backgroundImage);
            catalogue.Add(_resumeButton);
            catalogue.Add(_retryButton);
            catalogue.Add(_mainMenuButton);

            // Visibility is switched on only here, after each element has been added to the
            // catalogue.
            _backgroundImage.IsVisible = true;
            _resumeButton.IsVisible = true;
            _mainMenuButton.IsVisible = true;
            _retryButton.IsVisible = true;
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
