// Stand-in for the Indiefreaks Game Framework (IGF): a signed-in player and its input.
using System;
using Indiefreaks.Xna.Input;

namespace Indiefreaks.Xna.Sessions
{
    public class IdentifiedPlayer
    {
        internal IdentifiedPlayer(PlayerInput input, string displayName)
        {
            Input = input;
            DisplayName = displayName;
        }

        public PlayerInput Input { get; private set; }

        public string DisplayName { get; private set; }
    }

    public class IdentifiedPlayerEventArgs : EventArgs
    {
        public IdentifiedPlayerEventArgs(IdentifiedPlayer identifiedPlayer)
        {
            IdentifiedPlayer = identifiedPlayer;
        }

        public IdentifiedPlayer IdentifiedPlayer { get; private set; }
    }
}
