// Stand-in for the Indiefreaks Game Framework (IGF): the input of the four players.
using Microsoft.Xna.Framework;

namespace Indiefreaks.Xna.Input
{
    public class InputManager
    {
        private readonly PlayerInput[] _players =
        {
            new PlayerInput(PlayerIndex.One), new PlayerInput(PlayerIndex.Two),
            new PlayerInput(PlayerIndex.Three), new PlayerInput(PlayerIndex.Four)
        };

        public PlayerInput GetPlayerInput(PlayerIndex playerIndex)
        {
            return _players[(int)playerIndex];
        }

        internal void Update(float elapsedMilliseconds)
        {
            foreach (var player in _players)
                player.Update(elapsedMilliseconds);
        }
    }
}
