using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;

namespace PastRoller
{
    public partial class MainMenuGameState
    {
        /// <summary>
        /// After sign-in the identified player drives the menus and their save is loaded. The
        /// handler removes itself: OnPlayerLogOff subscribes it again for the next sign-in.
        /// </summary>
        private void OnPlayerIdentificationEnded(object sender, EventArgs e)
        {
            GameApplication.PlayerInput = ((IdentifiedPlayerEventArgs)e).IdentifiedPlayer.Input;
            ((GameApplication)Application).LoadBackup();

            Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded -= OnPlayerIdentificationEnded;

            ShowMenu();
        }
    }
}
