// Stand-in for the Indiefreaks Game Framework (IGF): a player's thumbsticks in this frame.
using Microsoft.Xna.Framework;

namespace Indiefreaks.Xna.Input
{
    public struct InputThumbSticks
    {
        internal InputThumbSticks(Vector2 leftStick)
        {
            LeftStick = leftStick;
        }

        public Vector2 LeftStick { get; private set; }
    }
}
