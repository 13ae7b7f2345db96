using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;

namespace PastRoller.Layers
{
    /// <summary>
    /// The "PRESS START" text over the title screen. The screen starts as visible as the layer is
    /// when the game state finishes loading; sign-in itself is started by MainMenuGameState.
    /// </summary>
    public class PressStartLayer : Layer
    {
        private readonly Screen _pressStartScreen;
        private readonly Label _pressStartLabel;

        public PressStartLayer(GameState gameState)
            : base(gameState)
        {
            _pressStartScreen = new Screen(true, false);
            _pressStartLabel = new Label(GameConfig.DefaultFont, "PRESS START");
            GameState.PreLoad(_pressStartLabel);
            _pressStartScreen.Add(_pressStartLabel);

            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        public void Activate()
        {
            IsVisible = true;
            _pressStartScreen.IsVisible = true;
        }

        public void Deactivate()
        {
            IsVisible = false;
            _pressStartScreen.IsVisible = false;
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;

            // The label is loaded by now, so its width is known and it can be centred.
            var viewport = Application.Graphics.GraphicsDevice.Viewport;
            _pressStartLabel.X = (viewport.Width - _pressStartLabel.Width) / 2;
            _pressStartLabel.Y = viewport.Height * 2 / 3;

            _pressStartScreen.IsVisible = IsVisible;
            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pressStartScreen);
        }
    }
}
