/*
 * Shows a dark full-screen overlay with two fixed lines of text and a countdown number beneath
 * them. LoadContent registers each element with the content catalogue, stretches the background
 * and lays out the labels. UpdateLogOffTimer is called with each new count and re-centres the
 * number.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PastRoller.UI
{
    public class PlayerLogOffMenu : Screen, IContentHost
    {
        private readonly Image _backgroundImage;
        private readonly Label _playerLogOffLabel;
        private readonly Label _redirectingLabel;
        private readonly Label _playerLogOffTimerLabel;

        public PlayerLogOffMenu()
            : base(true)
        {
            // A one-pixel texture, later scaled to the back-buffer size and tinted black at 0.9 to
            // dim what lies underneath.
            _backgroundImage = new Image("Textures/UI/1pixel") {Color = Color.Black*0.9f};
            _playerLogOffLabel = new Label(GameConfig.DefaultFont, "YOU WERE SIGNED OUT OF YOUR PROFILE.");
            _redirectingLabel = new Label(GameConfig.DefaultFont, "NOW REDIRECTING YOU TO THE \"PRESS START\" SCREEN.");
            _playerLogOffTimerLabel = new Label(GameConfig.DefaultFont, "0");

            Add(_backgroundImage);
            Add(_playerLogOffLabel);
            Add(_redirectingLabel);
            Add(_playerLogOffTimerLabel);
        }

        public void UpdateLogOffTimer(int time)
        {
            _playerLogOffTimerLabel.Text = time.ToString();
            var viewPortWidth = Application.Graphics.GraphicsDevice.Viewport.Width;
            // Re-centred on every update because the label's width changes with the number of
            // digits.
            _playerLogOffTimerLabel.X = (viewPortWidth - _playerLogOffTimerLabel.Width)/2;
        }

        #region IContentHost Members

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_backgroundImage);
            _backgroundImage.Scale = new Vector2(Application.Graphics.PreferredBackBufferWidth,
                                                 Application.Graphics.PreferredBackBufferHeight);

            catalogue.Add(_playerLogOffLabel);
            catalogue.Add(_redirectingLabel);
            catalogue.Add(_playerLogOffTimerLabel);

            var viewPortWidth = Application.Graphics.GraphicsDevice.Viewport.Width;
            var preferredBackBufferHeight = Application.Graphics.PreferredBackBufferHeight;

            _playerLogOffLabel.X = (viewPortWidth - _playerLogOffLabel.Width)/2;
            // The first line is centred on the screen, and the other two each sit 35 units below
            // the one before. Example: a 1280-wide viewport and a 300-wide label give X = 490.
            _playerLogOffLabel.Y = (preferredBackBufferHeight - _playerLogOffLabel.Height)/2;

            _redirectingLabel.X = (viewPortWidth - _redirectingLabel.Width)/2;
            _redirectingLabel.Y = _playerLogOffLabel.Y + 35;

            _playerLogOffTimerLabel.X = (viewPortWidth - _playerLogOffTimerLabel.Width)/2;
            _playerLogOffTimerLabel.Y = _redirectingLabel.Y + 35;
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion
    }
}
