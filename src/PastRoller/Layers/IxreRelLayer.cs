/*
 * Shows one full-screen texture until more than five seconds of total game time have passed or
 * player one presses Start or A. At that point it sets DisplayComplete and requests a fade out and
 * a fade in. The constructor creates the SpriteBatch, LoadContent loads the texture, and
 * UnloadContent disposes the batch.
 */
using PastRoller.UI;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;


namespace PastRoller.Layers
{
    public class IxreRelLayer : Layer, IContentHost
    {
        private SpriteBatch _spriteRenderer;
        Texture2D _backgroundTexture;
        private bool _displayComplete;

        public bool DisplayComplete
        {
            get
            {
                return _displayComplete;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="gameState"></param>
        public IxreRelLayer(GameState gameState)
            : base(gameState)
        {
            _spriteRenderer = new SpriteBatch(base.GameState.Application.GraphicsDeviceManager.GraphicsDevice);
        }

        /// <summary>
        /// The finalizer runs on the GC thread, so it only drops references: the sprite batch is
        /// disposed in UnloadContent and the texture by the content manager that loaded it.
        /// </summary>
        ~IxreRelLayer()
        {
            _spriteRenderer = null;
            _backgroundTexture = null;
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            _backgroundTexture = manager.Load<Texture2D>("Textures/t1280x720");
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
            _spriteRenderer.Dispose();
        }

        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            PlayerInput input = Application.Input.GetPlayerInput(PlayerIndex.One);

            // TotalGameTime counts from the start of the game, not from when this layer appeared,
            // so the five seconds include any time spent before it.
            if (gameTime.TotalGameTime.TotalSeconds > 5 || input.Buttons.Start.IsPressed || input.Buttons.A.IsPressed)
            {
                _displayComplete = true;
                Application.FadeOut(Color.Black, 0.25f);
                Application.FadeIn(Color.Black, 0.25f, 0.25f);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // It's not cool, but at least layer state is okay
            for (int i = 0; i < 8; i++)
                Application.Graphics.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
            // All eight sampler slots are forced to PointClamp before the batch begins, and the
            // batch itself also uses PointClamp, so the texture is drawn with point filtering.
            _spriteRenderer.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

            // The destination rectangle is the current viewport, so the texture is stretched to
            // fill the screen whatever its own size.
            _spriteRenderer.Draw(_backgroundTexture, new Rectangle(0, 0, _spriteRenderer.GraphicsDevice.Viewport.Width, _spriteRenderer.GraphicsDevice.Viewport.Height), Color.White);
            _spriteRenderer.End();
        }
    }
}
