// Stand-in for the Indiefreaks Game Framework (IGF): a GUI control showing a texture.
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    /// <summary>
    /// Its size is the texture's, times Scale; the texture is tinted with Color.
    /// </summary>
    public class Image : Control
    {
        private readonly string _texturePath;

        public Image(string texturePath)
        {
            _texturePath = texturePath;
            Color = Color.White;
        }

        public Color Color { get; set; }

        public Texture2D Texture { get; private set; }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Texture = manager.Load<Texture2D>(_texturePath);
            ((IGuiElement)this).Refresh(Application.Graphics.GraphicsDevice);
        }

        public override void UnloadContent(IContentCatalogue catalogue)
        {
        }

        public override void Refresh(GraphicsDevice device)
        {
            Width = (int)(Texture.Width * Scale.X + 0.5f);
            Height = (int)(Texture.Height * Scale.Y + 0.5f);
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Texture, new Rectangle(0, 0, Width, Height), Color);
        }
    }
}
