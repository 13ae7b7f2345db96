/*
 * Each test signs in through SignIn, which removes the save file, writes the given save, loads a
 * MainMenuGameState and presses Space; a few call LoadMenu directly to skip the title screen. The
 * tests then read the menu's private layers, screens and labels by name through Get, which walks
 * up the base types, so renaming those members breaks the tests. Choose presses Enter and waits
 * for the next screen to take focus, and Escape stands for B when going back. The save and ranking
 * tests also build SaveGame objects directly to check how levels, difficulties and scores are
 * stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Sessions.Live;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PastRoller.Layers;
using PastRoller.UI;
using Xunit;

namespace PastRoller.Tests
{
    /// <summary>
    /// The title screen, sign-in and sign-out, the main menu and its panels, the story selections, the
    /// rankings and the save, played with the keys.
    /// </summary>
    [Collection("game")]
    public class MenuTests
    {
        private readonly GameFixture _game;
        /// <summary>
        /// Set by LoadMenu; Layer and Root read through it, so they need LoadMenu to have run
        /// first.
        /// </summary>
        private MainMenuGameState _state;

        public MenuTests(GameFixture game)
        {
            _game = game;
        }

        private string SaveFile
        {
            // The save file sits under the fixture's save folder, where the tests delete it and
            // check for it.
            get { return Path.Combine(_game.SaveFolder, "SaveGame", "SaveGame.sav"); }
        }

        /// <summary>
        /// Reads a private or internal field or property of the object or its base classes.
        /// </summary>
        private static T Get<T>(object owner, string name)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // GetField and GetProperty on a derived type do not return a base class's private
            // members, so each type up the chain is searched in turn, a field before a property of
            // the same name.
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, Flags);
                if (field != null)
                    return (T)field.GetValue(owner);
                var property = type.GetProperty(name, Flags);
                if (property != null)
                    return (T)property.GetValue(owner);
            }
            // Reached when no type in the chain has the member; the exception names the runtime
            // type.
            throw new MissingMemberException(owner.GetType().Name, name);
        }

        private MainMenuLayer Layer
        {
            get { return Get<MainMenuLayer>(_state, "_mainMenuLayer"); }
        }

        private RootMainMenu Root
        {
            get { return Get<RootMainMenu>(Layer, "_rootMainMenu"); }
        }

        private static bool Focused(Control control)
        {
            return Get<bool>(control, "HasFocus");
        }

        /// <summary>
        /// Writes the save (none when null), opens the title screen and signs in with Start.
        /// </summary>
        private void SignIn(SaveGame save)
        {
            // The file is deleted first so that a save written by an earlier test does not reach
            // this sign-in.
            if (File.Exists(SaveFile))
                File.Delete(SaveFile);
            _game.Game.SaveGame = new SaveGame();
            if (save != null)
                save.Save();
            // false keeps the title screen, so Space is what signs in.
            LoadMenu(false);
            _game.Press(Keys.Space);
            _game.RunUntil(() => Root.HasFocus, "the main menu");
        }

        /// <summary>
        /// The states that lead to the menu clear the GUI (the level and narration states do).
        /// </summary>
        private void LoadMenu(bool skipStartScreen)
        {
            Application.SunBurn.GetManager<IGuiManager>(true).Clear();
            _state = new MainMenuGameState(_game.Game, skipStartScreen, false);
            _game.LoadGameState(_state);
        }

        /// <summary>
        /// A = Enter on the focused entry, then waits out its blink and what it opens (a screen left
        /// by B keeps its focus while hidden, so the main menu going away is waited for too).
        /// </summary>
        private void Choose(Screen opened)
        {
            _game.Press(Keys.Enter);
            // A screen closed with B keeps its focus while hidden, so its focus alone does not
            // prove it opened; the main menu being hidden is checked too.
            _game.RunUntil(() => !Root.IsVisible && opened.HasFocus, opened.GetType().Name);
        }

        private static SaveGame Save(Difficulty difficulty, int maxLevel)
        {
            var save = new SaveGame { Difficulty = difficulty };
            // Both difficulties get the same max level, while Difficulty decides whether STORY+ is
            // unlocked.
            save.SetMaxLevel(Difficulty.Normal, maxLevel);
            save.SetMaxLevel(Difficulty.Plus, maxLevel);
            return save;
        }

        [Fact]
        public void StartOnTheTitleSignsInLoadsTheSaveAndShowsTheMenuWithHints()
        {
            SignIn(null);

            Assert.NotNull(GameApplication.PlayerInput);
            Assert.False(Get<PressStartLayer>(_state, "_pressStartLayer").IsVisible);
            Assert.True(Layer.IsVisible && Root.IsVisible);
            var textA = Get<Label>(Get<ButtonsLayer>(_state, "_buttonsLayer"), "textA");
            Assert.True(textA.IsVisible);
            // The A hint reads NEXT while the main menu has focus.
            Assert.Equal("NEXT", textA.Text);
            // With no save written, the loaded save starts at max level 0.
            Assert.Equal(0, _game.Game.SaveGame.GetMaxLevel(Difficulty.Normal));
        }

        [Fact]
        public void MainMenuMovesFocusAndOpensHowToAndCredits()
        {
            SignIn(null);
            var story = Get<MenuButton>(Root, "_storyMenuItem");
            var rankings = Get<MenuButton>(Root, "_highScoresMenuItem");
            Assert.True(Focused(story));

            // The locked STORY+ label is skipped.
            _game.Press(Keys.Down);
            Assert.True(Focused(rankings) && !Focused(story));
            _game.Press(Keys.Down);
            Assert.True(Focused(Get<MenuButton>(Root, "_controlsMenuItem")));

            Choose(Root.ControlsExplainedMenu);
            Assert.False(Root.IsVisible);
            // Alpha 1 means the HOW TO screen has finished fading in.
            Assert.Equal(1f, Root.ControlsExplainedMenu.Alpha);
            _game.Press(Keys.Escape);
            _game.RunUntil(() => Root.HasFocus, "the menu after HOW TO");
            Assert.False(Root.ControlsExplainedMenu.IsVisible);

            _game.Press(Keys.Down);
            var credits = Root.CreditsMenu;
            var firstLine = Get<List<Label>>(credits, "_labels")[0];
            var top = firstLine.Y;
            Choose(credits);
            _game.Run(0.5);
            // The credits scroll up while shown, and closing them puts the first line back at its
            // starting Y.
            Assert.True(firstLine.Y < top);
            _game.Press(Keys.Escape);
            _game.RunUntil(() => Root.HasFocus, "the menu after CREDITS");
            Assert.False(credits.IsVisible);
            Assert.Equal(top, firstLine.Y);
        }

        [Fact]
        public void StorySelectionShowsUnlockedLevelsAndTheBestScoreAndGoesBack()
        {
            var save = Save(Difficulty.Normal, 1);
            save.AddScore(1, "ADA", 1200, 2, Difficulty.Normal);
            SignIn(save);
            var story = Get<LevelSelectionMenu>(Layer, "_storyMenu");
            Choose(story);

            var buttons = Get<List<LevelSelectionButton>>(story, "_buttons");
            // With max level 1 only the first level button is unlocked; the flags read locked as
            // true.
            Assert.Equal(new[] { false, true, true, true }, buttons.Select(button => Get<bool>(button, "_locked")));
            Assert.True(Focused(Get<LevelSelectionButton>(story, "_introButton")));
            var bestScore = Get<Label>(story, "bestScoreValue");
            // The best score is hidden while the intro button has focus and shows once a level
            // button does.
            Assert.False(bestScore.IsVisible);

            _game.Press(Keys.Right);
            Assert.True(Focused(buttons[0]));
            Assert.True(bestScore.IsVisible);
            // The text is the best name and score for level 1 in Normal, joined by a dot and a
            // space, from the single AddScore above.
            Assert.Equal("ADA. 1200", bestScore.Text);

            _game.Press(Keys.Escape);
            _game.RunUntil(() => Root.HasFocus, "the menu after STORY");
            Assert.False(story.IsVisible);
        }

        [Fact]
        public void StoryPlusCheatCodesRaiseTheSpeedPassedToTheLevel()
        {
            SignIn(Save(Difficulty.Plus, 1));
            var storyPlus = Get<LevelSelectionMenu>(Layer, "_storyPlusMenu");
            // With a Plus save, Down reaches the unlocked STORY+ entry, which opens at speed 1.25.
            _game.Press(Keys.Down);
            Choose(storyPlus);
            Assert.Equal(1.25f, Get<float>(Layer, "_speedUp"));
            var label = Get<Label>(storyPlus, "cheatCodeLabel");

            // Up, Up, Down, Down then X raises the speed to 150%; the same sequence ending in Y
            // raises it to 175%.
            foreach (var key in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.X })
                _game.Press(key);
            Assert.True(label.IsVisible);
            Assert.Equal("BOOST MODE : 150%", label.Text);

            foreach (var key in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Y })
                _game.Press(key);
            Assert.Equal("IMPOSSIBLE MODE : 175%", label.Text);

            // The intro is chosen: the narration gets the Plus difficulty and the cheat's speed.
            _game.Press(Keys.Enter);
            _game.RunUntil(() => Application.GameState is NarrationGameState, "the intro");
            // Enter on the focused intro button passes the raised speed on to the narration.
            Assert.Equal(1.75f, ((NarrationGameState)Application.GameState).SpeedUp);
        }

        [Fact]
        public void CheatCodesWorkOnlyInStoryPlusAndEndWithIt()
        {
            SignIn(Save(Difficulty.Plus, 1));
            var story = Get<LevelSelectionMenu>(Layer, "_storyMenu");
            Choose(story);
            // The same code in STORY neither shows the label nor changes the speed from 1.
            foreach (var key in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.X })
                _game.Press(key);
            Assert.False(Get<Label>(story, "cheatCodeLabel").IsVisible);
            Assert.Equal(1f, Get<float>(Layer, "_speedUp"));
            _game.Press(Keys.Escape);
            _game.RunUntil(() => Root.HasFocus, "the menu after STORY");

            var storyPlus = Get<LevelSelectionMenu>(Layer, "_storyPlusMenu");
            _game.Press(Keys.Down);
            Choose(storyPlus);
            foreach (var key in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.X })
                _game.Press(key);
            Assert.Equal(1.5f, Get<float>(Layer, "_speedUp"));
            _game.Press(Keys.Escape);
            _game.RunUntil(() => Root.HasFocus, "the menu after STORY+");
            // Leaving STORY+ hides the cheat label, and opening it again puts the speed back to
            // 1.25.
            Assert.False(Get<Label>(storyPlus, "cheatCodeLabel").IsVisible);
            Choose(storyPlus);
            Assert.Equal(1.25f, Get<float>(Layer, "_speedUp"));
        }

        [Fact]
        public void StoryPlusIsAGreyLockedLabelUntilTheSaveIsPlus()
        {
            foreach (var difficulty in new[] { Difficulty.Normal, Difficulty.Plus })
            {
                // Each pass signs in again with a save of that difficulty, so both menus are built
                // from their own saves.
                SignIn(Save(difficulty, 0));
                var locked = Get<Label>(Root, "_storyPlusMenuItemLocked");
                var unlocked = Get<MenuButton>(Root, "_storyPlusMenuItemUnlocked");
                Assert.Equal(difficulty == Difficulty.Normal, locked.IsVisible);
                Assert.Equal(Color.Gray, locked.TextColor);
                Assert.Equal(difficulty == Difficulty.Plus, unlocked.IsVisible);
                _game.Press(Keys.Down);
                // In Normal the grey locked label is skipped by Down, so the unlocked button never
                // gets focus.
                Assert.Equal(difficulty == Difficulty.Plus, Focused(unlocked));
            }
        }

        [Fact]
        public void TrialCapsTheUnlockedLevelsAtOne()
        {
            var save = Save(Difficulty.Normal, 3);
            try
            {
                foreach (var trial in new[] { true, false })
                {
                    Guide.SimulateTrialMode = trial;
                    // The save is set on the game directly, with no file written, and
                    // LoadMenu(true) skips the title screen.
                    _game.Game.SaveGame = save;
                    LoadMenu(true);
                    var buttons = Get<List<LevelSelectionButton>>(Get<LevelSelectionMenu>(Layer, "_storyMenu"), "_buttons");
                    // Without trial, max level 3 unlocks the first three buttons and leaves the
                    // fourth locked; in trial only the first is unlocked.
                    var expected = trial ? new[] { false, true, true, true } : new[] { false, false, false, true };
                    Assert.Equal(expected, buttons.Select(button => Get<bool>(button, "_locked")));
                }
            }
            finally
            {
                // Trial mode is turned back on and the menu reloaded, so later tests see a menu
                // built in trial mode.
                Guide.SimulateTrialMode = true;
                LoadMenu(true);
            }
        }

        [Fact]
        public void RankingsShowFiveNormalAndFivePlusScoresAndSlideBetweenLevels()
        {
            var save = Save(Difficulty.Normal, 2);
            // Six scores for each difficulty on level 1, so the lowest one of each is left out of
            // the top five shown.
            for (var score = 1; score <= 6; score++)
            {
                save.AddScore(1, "N" + score, score * 100, 1, Difficulty.Normal);
                save.AddScore(1, "P" + score, score * 10, 1, Difficulty.Plus);
            }
            save.AddScore(2, "TWO", 50, 1, Difficulty.Normal);
            SignIn(save);
            var rankings = Get<HighScoresMenu>(Layer, "_highScoresMenu");
            _game.Press(Keys.Down);
            Choose(rankings);

            var names = Get<List<Label>>(rankings, "_nameLabels");
            var scores = Get<List<Label>>(rankings, "_scoreLabels");
            // The ten labels hold the five Normal rows first, then the five Plus rows.
            Assert.Equal(new[] { "N6", "N5", "N4", "N3", "N2", "P6", "P5", "P4", "P3", "P2" }, names.Select(label => label.Text));
            Assert.Equal(new[] { "600", "500", "400", "300", "200", "60", "50", "40", "30", "20" }, scores.Select(label => label.Text));

            var images = Get<Image[]>(rankings, "_levelImages");
            _game.Press(Keys.Right);
            // The slide is finished once the interpolator field is back to null.
            _game.RunUntil(() => Get<Interpolator>(rankings, "_levelInterpolator") == null, "the slide");
            Assert.Equal(50 - 1300, images[0].X);
            // Level 2 has one Normal score, with NONE filling the other rows, and no Plus score,
            // so the first Plus row reads NONE.
            Assert.Equal(new[] { "TWO", "NONE" }, names.Take(2).Select(label => label.Text));
            Assert.Equal("NONE", names[5].Text);

            _game.Press(Keys.Escape);
            _game.RunUntil(() => Root.HasFocus, "the menu after RANKINGS");
            Assert.False(rankings.IsVisible);
        }

        [Fact]
        public void HighScoresAreTheTenBestOfTheLevelBestFirst()
        {
            var save = new SaveGame();
            for (var score = 1; score <= 12; score++)
                save.AddScore(1, "P" + score, score * 10, 1, Difficulty.Normal);
            save.AddScore(2, "OTHER", 999, 1, Difficulty.Normal);
            save.AddScore(1, "PLUS", 999, 1, Difficulty.Plus);

            var items = save.GetHighScoreItems(Difficulty.Normal, 1);
            // Of twelve scores from 10 to 120, the ten best, 120 down to 30, are kept best first,
            // and the other level and the Plus score are not mixed in.
            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(score => score * 10), items.Select(item => item.Score));
            // A score equal to the lowest kept one, 30, is not a high score, while 31 is.
            Assert.False(save.IsHighScore(Difficulty.Normal, 1, 30));
            Assert.True(save.IsHighScore(Difficulty.Normal, 1, 31));

            var empty = save.GetHighScoreItems(Difficulty.Plus, 3);
            // A level with no scores gives ten placeholder rows named NONE with score 0.
            Assert.Equal(10, empty.Count);
            Assert.All(empty, item => Assert.True(item.Name == "NONE" && item.Score == 0));
        }

        [Fact]
        public void MaxLevelOnlyGrowsPerDifficulty()
        {
            var save = new SaveGame();
            save.SetMaxLevel(Difficulty.Normal, 3);
            // The lower value 2 is ignored, and the Plus level is kept apart from the Normal one.
            save.SetMaxLevel(Difficulty.Normal, 2);
            save.SetMaxLevel(Difficulty.Plus, 1);
            Assert.Equal(3, save.GetMaxLevel(Difficulty.Normal));
            Assert.Equal(1, save.GetMaxLevel(Difficulty.Plus));
        }

        [Fact]
        public void TheSaveIsWrittenAndReadBackOnTheNextSignIn()
        {
            var save = Save(Difficulty.Plus, 2);
            save.SetMaxLevel(Difficulty.Plus, 4);
            save.AddScore(2, "ADA", 700, 3, Difficulty.Plus);
            SignIn(save);
            Assert.True(File.Exists(SaveFile));

            var loaded = _game.Game.SaveGame;
            // Sign-in replaces the game's save with one read from the file, so it is a different
            // instance with the same contents.
            Assert.NotSame(save, loaded);
            Assert.Equal(Difficulty.Plus, loaded.Difficulty);
            Assert.Equal(2, loaded.GetMaxLevel(Difficulty.Normal));
            Assert.Equal(4, loaded.GetMaxLevel(Difficulty.Plus));
            var best = loaded.GetHighScoreItems(Difficulty.Plus, 2)[0];
            Assert.Equal(("ADA", 700, 2, 3), (best.Name, best.Score, best.Level, best.Lives));
            // The loaded Plus difficulty unlocks STORY+ on the main menu.
            Assert.True(Get<MenuButton>(Root, "_storyPlusMenuItemUnlocked").IsVisible);
        }

        [Fact]
        public void SignOutCountsDownThenTheTitleAsksForStartAgain()
        {
            SignIn(null);
            var sessions = (LiveSessionManager)Application.SunBurn.GetManager<Indiefreaks.Xna.Sessions.ISessionManager>(true);
            sessions.SignOut(GameApplication.PlayerInput.PlayerIndex);

            var layer = Get<PlayerLogOffLayer>(_state, "_playerLogOffLayer");
            var notice = Get<PlayerLogOffMenu>(layer, "_playerLogOffMenu");
            var timer = Get<Label>(notice, "_playerLogOffTimerLabel");
            Assert.True(notice.IsVisible);
            // The notice counts down from 5 while the main menu is hidden and without focus; 1.2 s
            // later it reads 4.
            Assert.Equal("5", timer.Text);
            Assert.False(Layer.IsVisible || Root.HasFocus);
            _game.Run(1.2);
            Assert.Equal("4", timer.Text);

            var pressStart = Get<PressStartLayer>(_state, "_pressStartLayer");
            // When the countdown ends the notice closes and the title screen returns, where Space
            // signs in again.
            _game.RunUntil(() => pressStart.IsVisible, "the title", 8);
            Assert.False(notice.IsVisible);
            _game.Run(1.2);
            _game.Press(Keys.Space);
            _game.RunUntil(() => Root.HasFocus, "the menu after signing in again");
        }
    }
}
