// Stand-in for the Indiefreaks Game Framework (IGF): the agent of an identified player.
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Sessions;

namespace Indiefreaks.Xna.Logic
{
    public enum LogicalPlayerIndex
    {
        One
    }

    /// <summary>
    /// Created by Session.CreatePlayerAgent, which gives it the player and that player's input.
    /// </summary>
    public class PlayerAgent : Agent
    {
        public PlayerInput Input { get; internal set; }

        public IdentifiedPlayer IdentifiedPlayer { get; internal set; }
    }
}
