// Stand-in for the Indiefreaks Game Framework (IGF): what screens and controls share for drawing.
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    public interface IGuiElement
    {
        /// <summary>
        /// Brings the element's size and bitmap up to date.
        /// </summary>
        void Refresh(GraphicsDevice device);

        void Render(SpriteBatch spriteBatch);
    }
}
