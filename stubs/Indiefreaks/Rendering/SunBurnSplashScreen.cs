// Stand-in for the Indiefreaks Game Framework (IGF): the SunBurn splash, a plain coloured screen for a few seconds.
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Rendering
{
    public class SunBurnSplashScreen : Layer
    {
        private const float Duration = 3f;

        private readonly SpriteBatch _spriteBatch;
        private readonly Texture2D _pixel;
        private float _elapsed;

        public SunBurnSplashScreen(GameState gameState, bool showDuringDevelopment)
            : base(gameState)
        {
            _spriteBatch = new SpriteBatch(gameState.Application.GraphicsDevice);
            _pixel = new Texture2D(gameState.Application.GraphicsDevice, 1, 1);
            _pixel.SetData(new[] { Color.White });
        }

        /// <summary>
        /// Counts the time shown.
        /// </summary>
        public override void BeginDraw(GameTime gameTime)
        {
            _elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_elapsed >= Duration)
                SplashScreen.DisplayComplete = true;
        }

        public override void Draw(GameTime gameTime)
        {
            _spriteBatch.Begin();
            _spriteBatch.Draw(_pixel, _spriteBatch.GraphicsDevice.Viewport.Bounds, new Color(40, 40, 56));
            _spriteBatch.End();
        }
    }
}
