/*
 * Starts the introduction state in the shared game, waits for the title menu to finish loading
 * with no player input bound, then presses Space.
 */
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PastRoller.Tests
{
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture _game;

        public StartTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void StartShowsSplashesThenTitleAndStartSignsIn()
        {
            _game.LoadGameState(new IntroductionGameState(_game.Game));
            _game.RunUntil(() => Application.GameState is MainMenuGameState && Application.GameState.IsLoadingComplete, "the title screen");
            Assert.Null(GameApplication.PlayerInput);

            _game.Press(Keys.Space);
            // Pressing Space on the title must bind a player input, which counts as signing in.
            _game.RunUntil(() => GameApplication.PlayerInput != null, "sign-in");
        }
    }
}
