/*
 * Builds the game over menu hidden, preloads it with the game state and adds it to the GUI manager
 * only once that state finishes loading. Activate shows and focuses the menu. Each button hides it
 * again and hands the choice to the owning PlayGameState, so the layer must be built with a
 * PlayGameState or the cast fails on click.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;

namespace PastRoller.Layers
{
    /// <summary>
    /// Layer that holds the game over menu and sends the retry and return-to-menu choices to
    /// PlayGameState.
    /// </summary>
    public class GameOverLayer : Layer
    {
        private readonly UI.GameOverMenu _gameOverMenu;

        public GameOverLayer(GameState gameState)
            : base(gameState)
        {
            _gameOverMenu = new UI.GameOverMenu { IsVisible = false };
            _gameOverMenu.RetryClicked += OnTryAgainButtonClicked;
            _gameOverMenu.MainMenuClicked += OnReturnToMainMenuButtonClicked;

            GameState.PreLoad(_gameOverMenu);
            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        public void Activate()
        {
            // A second Activate while the menu is already shown does nothing, so focus is not set
            // again.
            if (_gameOverMenu.IsVisible) return;

            _gameOverMenu.IsVisible = true;
            _gameOverMenu.SetFocus();
        }

        private void Deactivate()
        {
            _gameOverMenu.LoseFocus();
            _gameOverMenu.IsVisible = false;
        }

        private void OnTryAgainButtonClicked(object sender, EventArgs e)
        {
            Deactivate();
            ((PlayGameState)GameState).OnTryAgain();
        }

        private void OnReturnToMainMenuButtonClicked(object sender, EventArgs e)
        {
            // Leaving for the main menu detaches both handlers, while retry keeps them so the same
            // menu answers the next game over.
            _gameOverMenu.RetryClicked -= OnTryAgainButtonClicked;
            _gameOverMenu.MainMenuClicked -= OnReturnToMainMenuButtonClicked;
            Deactivate();

            ((PlayGameState)GameState).OnReturnToMainMenu();
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;

            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_gameOverMenu);
        }
    }
}
