/*
 * Creates the notice hidden, preloads it and adds it to the GUI manager after loading. Activate
 * shows the count and starts a repeating one-second timer that counts down a captured copy of the
 * seconds. Activate(3) shows 3, then 2, then 1, and hides the notice at the third tick.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;

namespace PastRoller.Layers
{
    /// <summary>
    /// Shows the sign-out notice for a number of seconds, counting down once a second.
    /// </summary>
    public class PlayerLogOffLayer : Layer
    {
        private readonly UI.PlayerLogOffMenu _playerLogOffMenu;

        public PlayerLogOffLayer(GameState gameState)
            : base(gameState)
        {
            _playerLogOffMenu = new UI.PlayerLogOffMenu { IsVisible = false };
            GameState.PreLoad(_playerLogOffMenu);
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        public void Activate(int seconds)
        {
            _playerLogOffMenu.UpdateLogOffTimer(seconds);
            _playerLogOffMenu.IsVisible = true;

            // Each Activate starts its own timer with its own counter. For a count of 1 or less,
            // the first tick hides the notice.
            Timer.Create(1f, true, tick =>
            {
                seconds--;
                if (seconds > 0)
                {
                    _playerLogOffMenu.UpdateLogOffTimer(seconds);
                }
                else
                {
                    tick.Stop();
                    _playerLogOffMenu.IsVisible = false;
                }
            });
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;

            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_playerLogOffMenu);
        }
    }
}
