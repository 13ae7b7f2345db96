// Stand-in for the Indiefreaks Game Framework (IGF): the session manager interface and the current session.
using System;
using Indiefreaks.Xna.Logic;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Sessions
{
    public interface ISessionManager : IUpdatableManager
    {
        event EventHandler PlayerIdentificationEnded;
        event EventHandler<IdentifiedPlayerEventArgs> PlayerLogoff;
        event EventHandler SessionClosed;

        void BeginPlayerIdentification();
        void CreateSinglePlayerSession();
        void CloseSession();
    }

    /// <summary>
    /// The identified player and the current session, kept across game states.
    /// </summary>
    public static class SessionManager
    {
        internal static IdentifiedPlayer PlayerOne;

        public static Session CurrentSession { get; internal set; }

        public static IdentifiedPlayer GetIdentifiedPlayer(LogicalPlayerIndex index)
        {
            return PlayerOne;
        }
    }
}
