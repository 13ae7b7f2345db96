/*
 * Adds its loading screen to the GUI manager straight from the constructor rather than after
 * loading, so the screen is up while the state loads. Each BeginDraw clears the whole target to
 * black, turns the two icons and sizes the progress bar from the current game state's
 * LoadingPercentage. The screen stays until RemoveUI is called.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.Layers
{
    /// <summary>
    /// Menu loading screen: the loading background, two counter-rotating icons and a progress
    /// bar, as LevelLoadingLayer shows them, without the tips.
    /// </summary>
    public class MenuLoadingLayer : Layer
    {
        private readonly Image _backgroundImage;
        private readonly Image _loading1Image;
        private readonly Image _loading2Image;
        private readonly Image _progressBarImage;
        private readonly Screen _pleaseWaitScreen;

        public MenuLoadingLayer(GameState gameState)
            : base(gameState)
        {
            // The height is read once, so every position below is fixed from the viewport size at
            // construction.
            var height = gameState.Application.GraphicsDevice.Viewport.Height;

            _pleaseWaitScreen = new Screen(true, false, null);
            _backgroundImage = new Image("Textures/UI/LannoRix_Loading");
            _loading1Image = new Image("Textures/UI/Loading1") { X = 406, Y = height - 97, Origin = new Vector2(16.0f, 16.0f) };
            _loading2Image = new Image("Textures/UI/Loading2") { X = 406, Y = height - 97, Origin = new Vector2(16.0f, 16.0f) };
            // A one-pixel texture 20 high, stretched each frame to the loading percentage.
            _progressBarImage = new Image("Textures/UI/1pixel") { X = 42, Y = height - 68, Scale = new Vector2(1, 20) };

            foreach (var image in new[] { _backgroundImage, _loading1Image, _loading2Image, _progressBarImage })
            {
                _pleaseWaitScreen.Add(image);
                GameState.PreLoad(image);
            }

            GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pleaseWaitScreen);
        }

        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            var graphicsDevice = GameState.Application.GraphicsDevice;
            graphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Stencil | ClearOptions.Target, Color.Black, 0, 0);

            // Icon 1 turns six times faster than icon 2, both counter-clockwise.
            var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // C#'s % keeps the dividend's sign, so the angle stays in (-2π, 0] instead of growing
            // without bound. At 60 fps icon 1 loses about 0.1 radian a frame, a full turn in about
            // 1.05 s, and icon 2 takes about 6.3 s.
            _loading1Image.Rotation = (_loading1Image.Rotation - elapsed * 6) % MathHelper.TwoPi;
            _loading2Image.Rotation = (_loading2Image.Rotation - elapsed) % MathHelper.TwoPi;

            // The bar spans the viewport width minus 84, a 42-pixel margin on each side matching
            // X. On a 1280-wide view at 50% it is 0.5 × 1196 = 598 pixels.
            _progressBarImage.Scale = new Vector2((Application.GameState.LoadingPercentage / 100.0f) * (graphicsDevice.Viewport.Width - 84), 20);
            _progressBarImage.Invalidate();
        }

        public void RemoveUI()
        {
            GameState.SunBurn.GetManager<IGuiManager>(true).RemoveScreen(_pleaseWaitScreen);
        }
    }
}
