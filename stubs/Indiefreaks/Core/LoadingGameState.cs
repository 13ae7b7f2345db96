// Stand-in for the Indiefreaks Game Framework (IGF): a game state shown while another one loads.
using System;

namespace Indiefreaks.Xna.Core
{
    public abstract class LoadingGameState : GameState
    {
        protected LoadingGameState(string name, Application application)
            : base(name, application)
        {
        }

        internal void Watch(GameState gameState)
        {
            gameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        /// <summary>
        /// Called when the loaded state completes; the base makes that state the active one.
        /// </summary>
        protected virtual void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            ((GameState)sender).LoadingCompleted -= OnGameStateLoadingCompleted;
            Application.EndLoading(this);
        }
    }
}
