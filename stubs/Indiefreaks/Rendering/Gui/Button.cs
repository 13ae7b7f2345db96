// Stand-in for the Indiefreaks Game Framework (IGF): a focusable GUI button drawn with one of two skins.
using System;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    /// <summary>
    /// The look of a button: an optional background texture and the text, whose top left corner is
    /// placed at minus TextOffset from the button's corner.
    /// </summary>
    public class ButtonSkin
    {
        public ButtonSkin(string backgroundTexturePath, string fontPath)
        {
            BackgroundTexturePath = backgroundTexturePath;
            FontPath = fontPath;
            BackgroundTextureAlpha = 1f;
            TextColor = Color.White;
        }

        public string BackgroundTexturePath { get; private set; }

        public string FontPath { get; private set; }

        public Texture2D BackgroundTexture { get; set; }

        public SpriteFont Font { get; set; }

        public float BackgroundTextureAlpha { get; set; }

        public Vector2 TextOffset { get; set; }

        public Color TextColor { get; set; }
    }

    /// <summary>
    /// Drawn with Selected while focused, else with Normal; its size covers the skin's background and text.
    /// </summary>
    public class Button : Control
    {
        private readonly string _text;

        public ButtonSkin Normal;
        public ButtonSkin Selected;

        public Button(string fontPath, string text)
        {
            _text = text;
            Normal = new ButtonSkin(null, fontPath);
            Selected = new ButtonSkin(null, fontPath);
        }

        public override bool CanFocus
        {
            get { return true; }
        }

        private ButtonSkin Skin
        {
            get { return HasFocus ? Selected : Normal; }
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            foreach (var skin in new[] { Normal, Selected })
            {
                if (!string.IsNullOrEmpty(skin.BackgroundTexturePath))
                    skin.BackgroundTexture = manager.Load<Texture2D>(skin.BackgroundTexturePath);
                if (!string.IsNullOrEmpty(skin.FontPath))
                    skin.Font = manager.Load<SpriteFont>(skin.FontPath);
            }
            ((IGuiElement)this).Refresh(Application.Graphics.GraphicsDevice);
        }

        public override void UnloadContent(IContentCatalogue catalogue)
        {
        }

        public override void Refresh(GraphicsDevice device)
        {
            var skin = Skin;
            var size = Vector2.Zero;
            if (skin.BackgroundTexture != null)
                size = new Vector2(skin.BackgroundTexture.Width, skin.BackgroundTexture.Height);
            if (skin.Font != null)
                size = Vector2.Max(size, skin.Font.MeasureString(_text) - skin.TextOffset);
            Width = (int)Math.Ceiling(size.X * Scale.X);
            Height = (int)Math.Ceiling(size.Y * Scale.Y);
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            var skin = Skin;
            if (skin.BackgroundTexture != null)
                spriteBatch.Draw(skin.BackgroundTexture, Vector2.Zero, null, Color.White * skin.BackgroundTextureAlpha, 0f,
                                 Vector2.Zero, Scale, SpriteEffects.None, 0f);
            if (skin.Font != null)
                spriteBatch.DrawString(skin.Font, _text, -skin.TextOffset * Scale, skin.TextColor, 0f, Vector2.Zero, Scale,
                                       SpriteEffects.None, 0f);
        }
    }
}
