// Stand-in for the Indiefreaks Game Framework (IGF): a play session of the identified player.
using System;
using Indiefreaks.Xna.Logic;

namespace Indiefreaks.Xna.Sessions
{
    public enum SessionState
    {
        Running,
        Ending,
        Ended
    }

    public class Session
    {
        internal Session(IdentifiedPlayer playerOne)
        {
            PlayerOne = playerOne;
        }

        public event EventHandler Starting;
        public event EventHandler Started;
        public event EventHandler Ended;

        public IdentifiedPlayer PlayerOne { get; private set; }

        /// <summary>
        /// A session that has not started yet counts as Ended.
        /// </summary>
        public SessionState Status { get; private set; } = SessionState.Ended;

        public void StartSession()
        {
            Starting?.Invoke(this, EventArgs.Empty);
            Status = SessionState.Running;
            Started?.Invoke(this, EventArgs.Empty);
        }

        public void EndSession()
        {
            Status = SessionState.Ending;
            Ended?.Invoke(this, EventArgs.Empty);
            Status = SessionState.Ended;
        }

        public T CreatePlayerAgent<T>(IdentifiedPlayer identifiedPlayer) where T : PlayerAgent, new()
        {
            return new T { IdentifiedPlayer = identifiedPlayer, Input = identifiedPlayer?.Input };
        }
    }
}
