// Stand-in for the Indiefreaks Game Framework (IGF): a layer a game state draws.
using Microsoft.Xna.Framework;

namespace Indiefreaks.Xna.Rendering
{
    public interface ILayer
    {
        bool IsVisible { get; set; }

        void BeginDraw(GameTime gameTime);

        void Draw(GameTime gameTime);
    }
}
