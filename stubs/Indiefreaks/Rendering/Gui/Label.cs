// Stand-in for the Indiefreaks Game Framework (IGF): a GUI control showing a line of text.
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    /// <summary>
    /// Its size is the font's measure of its text, times Scale.
    /// </summary>
    public class Label : Control
    {
        private readonly string _fontPath;
        private string _text;

        public Label(string fontPath, string text)
        {
            _fontPath = fontPath;
            _text = text;
            TextColor = Color.White;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                Measure();
            }
        }

        public Color TextColor { get; set; }

        public SpriteFont Font { get; private set; }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Font = manager.Load<SpriteFont>(_fontPath);
            ((IGuiElement)this).Refresh(Application.Graphics.GraphicsDevice);
        }

        public override void UnloadContent(IContentCatalogue catalogue)
        {
        }

        public override void Refresh(GraphicsDevice device)
        {
            Measure();
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(Font, _text, Vector2.Zero, TextColor, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
        }

        private void Measure()
        {
            if (Font == null)
                return;
            var size = Font.MeasureString(_text) * Scale;
            Width = (int)(size.X + 0.5f);
            Height = (int)(size.Y + 0.5f);
        }
    }
}
