// Stand-in for the Indiefreaks Game Framework (IGF): the base of a game state's layers, drawn while visible.
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;

namespace Indiefreaks.Xna.Rendering
{
    public class Layer : ILayer
    {
        public Layer(GameState gameState)
        {
            GameState = gameState;
            IsVisible = true;
        }

        public GameState GameState { get; private set; }

        public virtual bool IsVisible { get; set; }

        public virtual void BeginDraw(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
