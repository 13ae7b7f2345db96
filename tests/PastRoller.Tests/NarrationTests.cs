/*
 * Drives the shared running game through narration scenarios: the story intro from the main menu,
 * trial gating of later levels, heart-limited text advancing, the final narration's save and
 * credits, text markup and hex colour parsing. All tests in the "game" collection share one
 * fixture, so each test starts by resetting managers and save data through SignIn, and Dispose
 * clears managers afterwards. Private fields of layers and menus are read by reflection using
 * their names, so renaming those fields breaks these tests only when they run. Tests that lift the
 * simulated trial restore it in finally blocks, and some also save a fresh SaveGame so later tests
 * start from default progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PastRoller.Game;
using PastRoller.Layers;
using PastRoller.UI;
using PastRollerSharedContent;
using Xunit;

namespace PastRoller.Tests
{
    [Collection("game")]
    public class NarrationTests : IDisposable
    {
        private readonly GameFixture _game;

        public NarrationTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>Leaves no level scene behind for the next test, as leaving a state does in the game.</summary>
        public void Dispose()
        {
            _game.Game.ClearManagers();
        }

        /// <summary>
        /// Reads a private instance field by its name; GetField returns null for an unknown name,
        /// which surfaces here as a NullReferenceException, and a wrong T fails the cast.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        private static string Text(NarrationLayer layer)
        {
            return Field<NarrationText>(layer, "currentNarrationText").text;
        }

        /// <summary>
        /// Reaches a signed-in state without the title screen: managers are cleared, progress
        /// starts from a fresh SaveGame, and player one's input becomes
        /// GameApplication.PlayerInput, which StartTests shows is null before sign-in.
        /// </summary>
        private void SignIn()
        {
            _game.Game.ClearManagers();
            _game.Game.SaveGame = new SaveGame();
            GameApplication.PlayerInput = Application.Input.GetPlayerInput(PlayerIndex.One);
        }

        private MainMenuGameState SignedInMenu()
        {
            SignIn();
            var menu = new MainMenuGameState(_game.Game, true, false);
            _game.LoadGameState(menu);
            return menu;
        }

        private NarrationGameState Narration(int level, int life)
        {
            SignIn();
            // Waiting for GameStarted means the first text is showing before the calling test
            // presses any key.
            var narration = new NarrationGameState(_game.Game, level, life, false, Difficulty.Normal, 1f);
            _game.LoadGameState(narration);
            _game.RunUntil(() => narration.GameStarted, "the narration");
            return narration;
        }

        private static RootMainMenu Root(MainMenuGameState menu)
        {
            return Field<RootMainMenu>(Field<MainMenuLayer>(menu, "_mainMenuLayer"), "_rootMainMenu");
        }

        [Fact]
        public void IntroFromStoryMenuAdvancesTextsOnAThenLoadsLevel1()
        {
            SignedInMenu();
            _game.Press(Keys.Enter);
            _game.Run(1.5);
            _game.Press(Keys.Enter);
            _game.RunUntil(() => Application.GameState is NarrationGameState && Application.GameState.IsLoadingComplete, "the intro");
            var narration = (NarrationGameState)Application.GameState;
            // Single also asserts that the intro builds exactly one transition layer.
            var layer = Field<List<NarrationLayer>>(narration, "_transitionLayers").Single();
            Assert.Equal(0, narration.Level);
            Assert.StartsWith("[color:#FFCC00]Intro[/color]", Text(layer));

            // After this Enter and 0.7 s of game time, the second and last intro text shows and
            // the state is still the narration; only the next Enter leaves it.
            _game.Press(Keys.Enter);
            _game.Run(0.7);
            Assert.Equal("Intro narration text 2 of 2.", Text(layer));
            Assert.Same(narration, Application.GameState);

            _game.Press(Keys.Enter);
            _game.RunUntil(() => Application.GameState is PlayGameState && ((PlayGameState)Application.GameState).Level == 1 && Application.GameState.IsLoadingComplete, "level 1");
        }

        [Fact]
        public void TrialRefusesLevel2AndTrialMenuReportsOnlyALiftedTrial()
        {
            var menu = SignedInMenu();
            // In trial mode, choosing level 2 leaves the menu state in place even after 1.5 s.
            menu.OnLevelSelected(2, Difficulty.Normal, 1f);
            _game.Run(1.5);
            Assert.Same(menu, Application.GameState);

            var root = Root(menu);
            // Four Down presses and an Enter reach the entry that opens the trial menu; after
            // another Enter it stays visible and focused while the root menu is hidden.
            for (var i = 0; i < 4; i++)
                _game.Press(Keys.Down);
            _game.Press(Keys.Enter);
            _game.RunUntil(() => root.TrialMenu.HasFocus, "the trial menu");
            _game.Press(Keys.Enter);
            _game.Run(1.5);
            Assert.True(root.TrialMenu.IsVisible && root.TrialMenu.HasFocus && !root.IsVisible);

            try
            {
                // Lifting the trial must close the trial menu and hand focus back to the root
                // menu.
                Guide.SimulateTrialMode = false;
                _game.RunUntil(() => !root.TrialMenu.IsVisible && root.HasFocus, "the purchase");
                _game.Press(Keys.Enter);
                _game.Run(1.5);
                Assert.False(root.IsVisible);
                Assert.Same(menu, Application.GameState);
            }
            finally
            {
                // The shared fixture runs in simulated trial mode, so the flag is restored even
                // when an assertion fails.
                Guide.SimulateTrialMode = true;
            }
        }

        [Theory]
        [InlineData(1, 2, 1)]
        [InlineData(1, 5, 4)]
        [InlineData(0, 2, 4)]
        public void HeartsLeftLimitTextsAfterALevelAndCounterCountsDown(int level, int life, int advances)
        {
            // Five texts let a level's heart count cap the advances. Level 1 with 2 hearts stops
            // after 1 advance on "text 2", and with 5 hearts after 4. Level 0 with 2 hearts still
            // makes 4 advances, so the cap does not hold there.
            var texts = Enumerable.Range(1, 5).Select(i => new NarrationText { text = "text " + i }).ToList();
            var slide = new NarrationSlide { image = new NarrationImage(), texts = texts };
            var layer = new NarrationLayer(Application.GameState, level, life, slide, true);
            layer.Activate();

            var count = 0;
            // The limit of 10 ends the loop even if Next never returns false.
            while (count < 10 && layer.Next())
            {
                count++;
                _game.Run(0.55);
            }

            Assert.Equal(advances, count);
            Assert.Equal("text " + (advances + 1), Text(layer));
            // The index starts at life and drops by one per advance; for level 0, life 2, four
            // advances leave it at -2.
            Assert.Equal(life - advances, Field<int>(layer, "_currentNarrationIndex"));
        }

        [Fact]
        public void TrialMenuAfterLevel1NarrationThenLevel2WhenTrialLifted()
        {
            var narration = Narration(1, 2);
            var trialMenu = Field<XboxTrialMenu>(Field<TrialLayer>(narration, "_trialLayer"), "_trialMenu");
            // Two Enter presses pass both texts; after the last one, the trial menu takes focus
            // instead of loading level 2, and the narration state remains.
            _game.Press(Keys.Enter);
            _game.Run(0.7);
            _game.Press(Keys.Enter);
            _game.RunUntil(() => trialMenu.HasFocus, "the trial menu");
            _game.Run(1.5);
            Assert.Same(narration, Application.GameState);

            try
            {
                Guide.SimulateTrialMode = false;
                // Once the trial is lifted, the waiting narration must continue into an unpaused
                // level 2.
                _game.RunUntil(() => Application.GameState is PlayGameState && ((PlayGameState)Application.GameState).Level == 2 && !GameApplication.IsPaused, "level 2");
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // Reaching level 2 may have changed saved progress, so a fresh save is written for
                // later tests.
                _game.Game.SaveGame = new SaveGame();
                _game.Game.SaveGame.Save();
            }
        }

        [Fact]
        public void FinalNarrationTurnsSavePlusAndOpensCreditsMenu()
        {
            try
            {
                // Level 5 is beyond the trial, so the trial is lifted before its narration is
                // built.
                Guide.SimulateTrialMode = false;
                var narration = Narration(5, 2);
                Assert.Equal(5, narration.Level);
                _game.Press(Keys.Enter);
                _game.Run(0.7);
                _game.Press(Keys.Enter);
                _game.RunUntil(() => Application.GameState is MainMenuGameState && Application.GameState.IsLoadingComplete, "the main menu");

                // A separate SaveGame loads from storage, so this checks what was written, not the
                // game's copy in memory.
                var saved = new SaveGame();
                saved.Load();
                Assert.Equal(Difficulty.Plus, saved.Difficulty);
                _game.Run(1);
                Assert.True(Root((MainMenuGameState)Application.GameState).CreditsMenu.HasFocus);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                _game.Game.SaveGame = new SaveGame();
                _game.Game.SaveGame.Save();
            }
        }

        [Fact]
        public void MarkupIsCleanedDrawnAndMalformedTagsThrow()
        {
            // Tags are removed and their inner text is kept: the colour and bold spans leave
            // "Intro" and "bold" unchanged.
            Assert.Equal("Intro text with bold.", NarrationLayer.CleanFormattedText("[color:#FFCC00]Intro[/color] text with [b]bold[/b]."));

            // The "b" key supplies the font for [b] spans; "default" is used elsewhere.
            var fonts = new Dictionary<string, SpriteFont>
            {
                { "default", _game.Game.Content.Load<SpriteFont>("Fonts/Font") },
                { "b", _game.Game.Content.Load<SpriteFont>("Fonts/FontBold") }
            };
            var batch = new SpriteBatch(_game.Game.GraphicsDevice);
            batch.Begin();
            // Nested colour and bold spans and a line break must draw without throwing between
            // Begin and End.
            NarrationLayer.DrawColorFormattedText(batch, fonts, "a [color:#FFCC00]b [b]c[/b][/color] d\n[b]e[/b]", Vector2.Zero, Color.White, 1f);
            // An unclosed bold tag, an unclosed colour tag and a colour tag without its closing
            // bracket must each throw.
            foreach (var malformed in new[] { "[b]open", "[color:#FF0000]open", "[color:#FF0000 open" })
                Assert.ThrowsAny<Exception>(() => NarrationLayer.DrawColorFormattedText(batch, fonts, malformed, Vector2.Zero, Color.White, 1f));
            batch.End();
            batch.Dispose();
        }

        [Fact]
        public void ToColorReadsArgbAndRgbHex()
        {
            // Eight hex digits read as alpha, red, green, blue: "#FF336699" gives alpha FF with
            // 33, 66, 99, and the "#" is optional.
            Assert.Equal(new Color(0x33, 0x66, 0x99, 0xFF), "#FF336699".ToColor());
            Assert.Equal(new Color(0x33, 0x66, 0x99, 0x80), "80336699".ToColor());
            // Six digits get full alpha, and lower-case digits are accepted.
            Assert.Equal(new Color(0xFF, 0xCC, 0x00, 0xFF), "#ffcc00".ToColor());
            // Three digits raise InvalidOperationException, while non-hex characters raise
            // FormatException.
            Assert.Throws<InvalidOperationException>(() => "#FFF".ToColor());
            Assert.Throws<FormatException>(() => "#GG0000".ToColor());
        }
    }
}
