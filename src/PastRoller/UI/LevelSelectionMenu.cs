/*
 * Horizontal level picker for one difficulty, made of an intro button, one button per numbered
 * level and an outro button placed 180 pixels apart, plus a cheat label and a best-score readout.
 * Button clicks and focus changes are forwarded through the menu's own events. Two cheat sequences
 * (up, up, down, down, then X or Y) are polled in Update and take effect only on the Plus
 * difficulty. The constructor builds every control hidden; LoadContent registers the controls with
 * the catalogue and shows the buttons, and UpdateUnlockedLevels unlocks buttons from the save
 * game's progress.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using PastRoller.Game;
using System;
using System.Collections.Generic;

namespace PastRoller.UI
{
    public class LevelSelectionMenu : HorizontalMenuScreen, IContentHost
    {
        private readonly LevelSelectionButton _introButton;
        private readonly List<LevelSelectionButton> _buttons;
        private readonly LevelSelectionButton _outroButton;
        private readonly Label cheatCodeLabel;
        private readonly Label bestScore;
        private readonly Label bestScoreValue;
        private readonly Difficulty _difficulty;
        private CheatCode _cheatCodeX;
        private CheatCode _cheatCodeY;
        /// <summary>
        /// Count of numbered level buttons; it also bounds the loops in ResetEvents and
        /// LoadContent.
        /// </summary>
        private int numLevels;

        public LevelSelectionMenu(Difficulty difficulty,int numLevels)
        {
            _difficulty = difficulty;
            // Each CheatCode reads the shared player input until SetPlayerInput points both at a
            // specific player.
            _cheatCodeX = new CheatCode(GameApplication.PlayerInput);
            _cheatCodeX.AddInput(CheatCode.CheatButtton.DpadUButton);
            _cheatCodeX.AddInput(CheatCode.CheatButtton.DpadUButton);
            _cheatCodeX.AddInput(CheatCode.CheatButtton.DpadDButton);
            _cheatCodeX.AddInput(CheatCode.CheatButtton.DpadDButton);
            _cheatCodeX.AddInput(CheatCode.CheatButtton.XButton);
            _cheatCodeX.Success += new EventHandler(OnCheatCodeXSuccess);

            _cheatCodeY = new CheatCode(GameApplication.PlayerInput);
            _cheatCodeY.AddInput(CheatCode.CheatButtton.DpadUButton);
            _cheatCodeY.AddInput(CheatCode.CheatButtton.DpadUButton);
            _cheatCodeY.AddInput(CheatCode.CheatButtton.DpadDButton);
            _cheatCodeY.AddInput(CheatCode.CheatButtton.DpadDButton);
            _cheatCodeY.AddInput(CheatCode.CheatButtton.YButton);
            _cheatCodeY.Success += new EventHandler(OnCheatCodeYSuccess);

            this.numLevels = numLevels;

            // The intro button is built with false while the other buttons pass true, and
            // UpdateUnlockedLevels never touches it.
            _introButton = new LevelSelectionButton(GameConfig.INTRO_LEVEL,false)
            {
                IsVisible = false,
                X = 100,
                Y = 260,
            };
            this._introButton.Clicked += new EventHandler(this.OnLevelClicked);
            this._introButton.Clicked += new EventHandler(this.OnButtonClicked);
            this._introButton.FocusAcquired += new EventHandler(this.OnButtonFocusAcquired);
            this._introButton.Tag = GameConfig.INTRO_LEVEL;
            this.Add(this._introButton);

            this._buttons = new List<LevelSelectionButton>(numLevels);
            // Levels are numbered from 1, so level n sits in list slot n - 1; level 3, for
            // example, lands at X 100 + 3*180 = 640.
            for (int index = 1; index <= numLevels; ++index)
            {
                this._buttons.Add(new LevelSelectionButton(index,true)
                {
                    IsVisible = false,
                    X = 100 + index * 180,
                    Y = 260,
                });
                this._buttons[index - 1].Clicked += new EventHandler(this.OnLevelClicked);
                this._buttons[index - 1].Clicked += new EventHandler(this.OnButtonClicked);
                this._buttons[index - 1].FocusAcquired += new EventHandler(this.OnButtonFocusAcquired);
                this._buttons[index - 1].Tag = index;
                this.Add(this._buttons[index - 1]);
            }
            // The outro follows the last level: with 5 levels it sits at X 100 + 6*180 = 1180.
            this._outroButton = new LevelSelectionButton(GameConfig.OUTRO_LEVEL,true)
            {
                IsVisible = false,
                X = 100 + (numLevels + 1) * 180,
                Y = 260,
            };
            this._outroButton.Clicked += new EventHandler(this.OnLevelClicked);
            this._outroButton.Clicked += new EventHandler(this.OnButtonClicked);
            this._outroButton.FocusAcquired += new EventHandler(this.OnButtonFocusAcquired);
            this._outroButton.Tag = GameConfig.OUTRO_LEVEL;
            this.Add(this._outroButton);

            cheatCodeLabel = new Label(GameConfig.DefaultFont, "BOOST")
            {
                IsVisible = false,
                X = 100,
                Y = 200
            };
            this.Add(cheatCodeLabel);

            bestScore = new Label(GameConfig.DefaultFont, "BEST SCORE : ")
            {
                IsVisible = false,
                X = 280,
                Y = 580
            };
            this.Add(bestScore);
            // Placed 5 pixels right of the label; LoadContent computes this position again after
            // the label is added to the catalogue.
            bestScoreValue = new Label(GameConfig.DefaultFont, "0")
            {
                IsVisible = false,
                X = (bestScore.X + bestScore.Width + 5),
                Y = 580
            };
            this.Add(bestScoreValue);
        }

        ~LevelSelectionMenu()
        {
            this.ResetEvents();
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegate equality compares
        /// target and method; clearing the public events then drops every outside subscriber.
        /// </summary>
        private void ResetEvents()
        {
            _cheatCodeX.Success -= new EventHandler(OnCheatCodeXSuccess);
            _cheatCodeY.Success -= new EventHandler(OnCheatCodeYSuccess);
            
            this._introButton.Clicked -= new EventHandler(this.OnLevelClicked);
            this._introButton.Clicked -= new EventHandler(this.OnButtonClicked);
            this._introButton.FocusAcquired -= new EventHandler(this.OnButtonFocusAcquired);
            for (int index = 1; index <= numLevels; ++index)
            {
                this._buttons[index - 1].Clicked -= new EventHandler(this.OnLevelClicked);
                this._buttons[index - 1].Clicked -= new EventHandler(this.OnButtonClicked);
                this._buttons[index - 1].FocusAcquired -= new EventHandler(this.OnButtonFocusAcquired);
            }
            this._outroButton.Clicked -= new EventHandler(this.OnLevelClicked);
            this._outroButton.Clicked -= new EventHandler(this.OnButtonClicked);
            this._outroButton.FocusAcquired -= new EventHandler(this.OnButtonFocusAcquired);
            this.LevelClicked = null;
            this.ButtonFocusAcquired = null;
            this.ButtonClicked = null;
            this.CheatCodeXSuccess = null;
            this.CheatCodeYSuccess = null;
        }

        /// <summary>
        /// Points the menu and both cheat sequences at the same player's input.
        /// </summary>
        public void SetPlayerInput(PlayerInput playerInput)
        {
            PlayerInput = playerInput;
            _cheatCodeX.PlayerInput = playerInput;
            _cheatCodeY.PlayerInput = playerInput;
        }

        public void UpdateUnlockedLevels()
        {
            // Unlocks each level button whose Tag is at or below the saved maximum for this
            // difficulty; buttons are only unlocked here and never locked again.
            int maxLevel = ((GameApplication)Application.GameState.Application).SaveGame.GetMaxLevel(_difficulty);
            // If in trial mode, only allow the first level to be played.
            if (Guide.IsTrialMode)
            {
                // Math.Min keeps 0 when nothing has been saved yet and otherwise caps progress at
                // 1, so a saved maximum of 4 becomes 1 in trial mode.
                maxLevel = Math.Min(1, maxLevel);
            }
            foreach (var levelSelectionButton in _buttons)
            {
               if (levelSelectionButton.Tag <= maxLevel) levelSelectionButton.Unlock();
            }
            // The outro uses the same comparison as the numbered levels, checked against its
            // OUTRO_LEVEL id.
            if (GameConfig.OUTRO_LEVEL <= maxLevel) _outroButton.Unlock();
        }

        public event EventHandler LevelClicked;
        public event EventHandler ButtonFocusAcquired;
        public event EventHandler ButtonClicked;

        public event EventHandler CheatCodeXSuccess;
        public event EventHandler CheatCodeYSuccess;

        /// <summary>
        /// Cheat success is ignored outside Plus difficulty, and the label changes only when
        /// something is subscribed to CheatCodeXSuccess.
        /// </summary>
        private void OnCheatCodeXSuccess(object sender, EventArgs e)
        {
            if (_difficulty != Difficulty.Plus)
                return;

            if(this.CheatCodeXSuccess != null)
            {
                this.ActivateCheatCodeX();
                this.CheatCodeXSuccess(sender, e);
            }
        }

        /// <summary>
        /// Same rules as the X code: Plus difficulty only, and the label changes only when
        /// something is subscribed.
        /// </summary>
        private void OnCheatCodeYSuccess(object sender, EventArgs e)
        {
            if (_difficulty != Difficulty.Plus)
                return;

            if (this.CheatCodeYSuccess != null)
            {
                this.ActivateCheatCodeY();
                this.CheatCodeYSuccess(sender, e);
            }
        }

        /// <summary>
        /// Unlike the focus and button events, LevelClicked passes the clicked button as sender so
        /// that handlers can read its Tag.
        /// </summary>
        private void OnLevelClicked(object sender, EventArgs e)
        {
            if (this.LevelClicked != null)
                this.LevelClicked(sender, e);
        }

        /// <summary>
        /// Forwards focus with the menu as sender, then shows the best score for numbered levels
        /// only; the intro, the outro or any tag outside 1 to MAX_LEVEL hides the readout.
        /// </summary>
        private void OnButtonFocusAcquired(object sender, EventArgs e)
        {
            if (this.ButtonFocusAcquired != null)
                this.ButtonFocusAcquired(this, EventArgs.Empty);

            int tag = ((LevelSelectionButton)sender).Tag;

            if ((tag >= 1) && (tag <= GameConfig.MAX_LEVEL))
            {
                bestScore.IsVisible = true;
                bestScoreValue.IsVisible = true;
                // Takes the first high-score entry for the level, and the name prefix appears only
                // when the score is above 0, giving "name. 1200" or just "0".
                var item = ((GameApplication)Application.Instance).SaveGame.GetHighScoreItems(_difficulty, tag)[0];
                bestScoreValue.Text = (item.Score > 0 ? item.Name + ". " : "") + item.Score;
            }
            else
            {
                bestScore.IsVisible = false;
                bestScoreValue.IsVisible = false;
            }
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            if (this.ButtonClicked != null)
                this.ButtonClicked(this, EventArgs.Empty);
        }

        public void ActivateCheatCodeX()
        {
            cheatCodeLabel.IsVisible = true;
            cheatCodeLabel.Text = "BOOST MODE : 150%";
        }

        public void ActivateCheatCodeY()
        {
            cheatCodeLabel.IsVisible = true;
            cheatCodeLabel.Text = "IMPOSSIBLE MODE : 175%";
        }

        public void DeactivateCheatCode()
        {
            cheatCodeLabel.IsVisible = false;
        }

        /// <summary>
        /// Both cheat sequences advance every frame together with the menu.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _cheatCodeX.Update(gameTime);
            _cheatCodeY.Update(gameTime);
        }

        /// <summary>
        /// Numbered buttons become visible as they are registered and the intro and outro are shown
        /// at the end, while the labels stay hidden until the cheat or focus handlers show them.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(this._introButton);
            for (int index = 0; index < numLevels; ++index)
            {
                catalogue.Add(this._buttons[index]);
                this._buttons[index].IsVisible = true;
            }
            catalogue.Add(this._outroButton);
            catalogue.Add(this.cheatCodeLabel);
            catalogue.Add(this.bestScore);
            this.bestScoreValue.X = this.bestScore.X + this.bestScore.Width + 5;
            catalogue.Add(this.bestScoreValue);
            this._introButton.IsVisible = true;
            this._outroButton.IsVisible = true;
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
