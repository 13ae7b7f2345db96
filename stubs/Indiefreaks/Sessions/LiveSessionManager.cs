// Stand-in for the Indiefreaks Game Framework (IGF): the local sign-in in place of Xbox LIVE.
using System;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;

namespace Indiefreaks.Xna.Sessions.Live
{
    /// <summary>
    /// Identifies the first pad (or, for PlayerIndex.One, the keyboard) that presses Start, under
    /// the user's name. Players sign out only through SignOut.
    /// </summary>
    public class LiveSessionManager : ISessionManager
    {
        private bool _identifying;

        public LiveSessionManager(Application application)
        {
        }

        public event EventHandler PlayerIdentificationEnded;
        public event EventHandler<IdentifiedPlayerEventArgs> PlayerLogoff;
        public event EventHandler SessionClosed;

        public Type ManagerType
        {
            get { return typeof(ISessionManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public void BeginPlayerIdentification()
        {
            _identifying = true;
        }

        public void Update(GameTime gameTime)
        {
            if (!_identifying)
                return;

            for (var index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                var input = Application.Input.GetPlayerInput(index);
                if (input.Buttons.Start.IsPressed)
                {
                    _identifying = false;
                    SessionManager.PlayerOne = new IdentifiedPlayer(input, Environment.UserName);
                    PlayerIdentificationEnded?.Invoke(this, new IdentifiedPlayerEventArgs(SessionManager.PlayerOne));
                    return;
                }
            }
        }

        public void CreateSinglePlayerSession()
        {
            SessionManager.CurrentSession = new Session(SessionManager.PlayerOne);
        }

        /// <summary>
        /// Ends a running session; the session is still current while SessionClosed is raised.
        /// </summary>
        public void CloseSession()
        {
            if (SessionManager.CurrentSession.Status == SessionState.Running)
                SessionManager.CurrentSession.EndSession();
            SessionClosed?.Invoke(this, EventArgs.Empty);
            SessionManager.CurrentSession = null;
        }

        /// <summary>
        /// Signs out the player on that pad and raises PlayerLogoff for it; a pad nobody signed in on changes nothing.
        /// </summary>
        public void SignOut(PlayerIndex playerIndex)
        {
            var player = SessionManager.PlayerOne;
            if (player == null || player.Input.PlayerIndex != playerIndex)
                return;
            SessionManager.PlayerOne = null;
            PlayerLogoff?.Invoke(this, new IdentifiedPlayerEventArgs(player));
        }

        // The identified player and the session outlive the scene, which is cleared between game states.
        public void Unload()
        {
        }

        public void Clear()
        {
        }
    }
}
