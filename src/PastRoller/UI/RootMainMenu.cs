using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Color = Microsoft.Xna.Framework.Color;

namespace PastRoller.UI
{
    /// <summary>
    /// Main menu screen that owns the How To, Credits and trial-unlock panels and swaps between
    /// them and itself with half-second alpha fades.
    /// </summary>
    public sealed class RootMainMenu : Screen, IContentHost
    {
        public event EventHandler StoryClicked;
        public event EventHandler StoryPlusClicked;
        public event EventHandler NarrationsClicked;
        public event EventHandler RankingsClicked;
        public event EventHandler HowToClicked;
        public event EventHandler CreditsClicked;
        public event EventHandler HowToBackClicked;
        public event EventHandler CreditsBackClicked;

        private readonly MenuButton _storyMenuItem;
        private readonly Control _storyPlusMenuItemLocked;
        private readonly Control _storyPlusMenuItemUnlocked;
        private readonly MenuButton _highScoresMenuItem;
        private readonly MenuButton _controlsMenuItem;
        private readonly MenuButton _creditsMenuItem;
        private readonly MenuButton _exitMenuItem;

        private readonly ControlsExplainedMenu _controlsExplainedMenu;
        private readonly CreditsMenu _creditsMenu;

        private readonly MenuButton _trialMenuItem;
        private readonly XboxTrialMenu _trialMenu;

        public ControlsExplainedMenu ControlsExplainedMenu
        {
            get { return _controlsExplainedMenu; }
        }

        public CreditsMenu CreditsMenu
        {
            get { return _creditsMenu; }
        }

        public XboxTrialMenu TrialMenu
        {
            get { return _trialMenu; }
        }

        /// <summary>
        /// Trial-only members are created only when Guide.IsTrialMode is true, so every later use
        /// of _trialMenuItem or _trialMenu sits behind the same check.
        /// </summary>
        public RootMainMenu() : base (true, true, GameApplication.PlayerInput)
        {
            _storyMenuItem = new MenuButton("STORY", false);
            _storyMenuItem.Clicked += OnStoryMenuItemClicked;
            Add(_storyMenuItem);

            // Both STORY+ entries start hidden; LoadContent or UpdateUnlockedContent shows exactly
            // one of them according to the saved difficulty.
            _storyPlusMenuItemUnlocked = new MenuButton("STORY+", false) { IsVisible = false };
            _storyPlusMenuItemUnlocked.Clicked += OnStoryPlusMenuItemClicked;
            Add(_storyPlusMenuItemUnlocked);
            // The locked entry is a plain gray Label rather than a MenuButton, so it cannot be
            // clicked.
            _storyPlusMenuItemLocked = new Label(GameConfig.DefaultFont, "STORY+") { IsVisible = false };
            ((Label)_storyPlusMenuItemLocked).TextColor = Color.Gray;
            Add(_storyPlusMenuItemLocked);

            _highScoresMenuItem = new MenuButton("RANKINGS", false);
            _highScoresMenuItem.Clicked += OnRankingsMenuItemClicked;
            Add(_highScoresMenuItem);

            _controlsMenuItem = new MenuButton("HOW TO", false);
            _controlsMenuItem.Clicked += OnControlsMenuItemClicked;
            Add(_controlsMenuItem);

            _creditsMenuItem = new MenuButton("CREDITS", false);
            _creditsMenuItem.Clicked += OnCreditsMenuItemClicked;
            Add(_creditsMenuItem);

            if(Guide.IsTrialMode)
            {
                _trialMenuItem = new MenuButton("UNLOCK FULL GAME", false);
                _trialMenuItem.Clicked += OnTrialMenuItemClicked;
                Add(_trialMenuItem);
            }

            _exitMenuItem = new MenuButton("TO DASHBOARD", false);
            _exitMenuItem.Clicked += OnApplicationExit;
            Add(_exitMenuItem);

            _creditsMenu = new CreditsMenu {IsVisible = false};
            _creditsMenu.BackButtonPressed += OnCreditsMenuBackButtonClicked;
            // Finishing the credits on its own takes the same path as pressing back, so both fade
            // the panel out and return focus here.
            _creditsMenu.EndCredits += OnCreditsMenuBackButtonClicked;
            
            _controlsExplainedMenu = new ControlsExplainedMenu {IsVisible = false};
            _controlsExplainedMenu.BackButtonPressed += OnControlsExplainedMenuBackButtonClicked;

            if (Guide.IsTrialMode)
            {
                _trialMenu = new XboxTrialMenu { IsVisible = false };
                _trialMenu.BackButtonPressed += OnPurchaseCancelled;
                _trialMenu.PurchaseCancelled += OnPurchaseCancelled;
                _trialMenu.PurchaseCompleted += OnPurchaseCompleted;
            }
        }

        /// <summary>
        /// The finalizer detaches this menu's own handlers from its child controls and panels.
        /// </summary>
        ~RootMainMenu()
        {
            ResetEvents();
        }

        /// <summary>
        /// Every handler attached in the constructor is detached here, behind the same trial-mode
        /// checks that decided whether it was attached.
        /// </summary>
        private void ResetEvents()
        {
            _storyMenuItem.Clicked -= OnStoryMenuItemClicked;
            _storyPlusMenuItemUnlocked.Clicked -= OnStoryPlusMenuItemClicked;
            _highScoresMenuItem.Clicked -= OnRankingsMenuItemClicked;
            _controlsMenuItem.Clicked -= OnControlsMenuItemClicked;
            _creditsMenuItem.Clicked -= OnCreditsMenuItemClicked;

            if(Guide.IsTrialMode)
            {
                _trialMenuItem.Clicked -= OnTrialMenuItemClicked;
            }

            _exitMenuItem.Clicked -= OnApplicationExit;
            _creditsMenu.BackButtonPressed -= OnCreditsMenuBackButtonClicked;
            _creditsMenu.EndCredits -= OnCreditsMenuBackButtonClicked;
            _controlsExplainedMenu.BackButtonPressed -= OnControlsExplainedMenuBackButtonClicked;

            if (Guide.IsTrialMode)
            {
                _trialMenu.BackButtonPressed -= OnPurchaseCancelled;
                _trialMenu.PurchaseCancelled -= OnPurchaseCancelled;
                _trialMenu.PurchaseCompleted -= OnPurchaseCompleted;
            }
        }

        /// <summary>
        /// The child panels are not added to this screen, so each one needs the new input set
        /// explicitly.
        /// </summary>
        public void SetPlayerInput(PlayerInput playerInput)
        {
            PlayerInput = playerInput;
            _creditsMenu.PlayerInput = playerInput;
            _controlsExplainedMenu.PlayerInput = playerInput;

            if (Guide.IsTrialMode)
            {
                _trialMenu.PlayerInput = playerInput;
            }
        }

        /// <summary>
        /// Call after the save data changes so the locked or unlocked STORY+ entry matches the
        /// current difficulty.
        /// </summary>
        public void UpdateUnlockedContent()
        {
            // Any difficulty above Normal unlocks STORY+.
            if (((GameApplication) Application.GameState.Application).SaveGame.Difficulty > Difficulty.Normal)
            {
                _storyPlusMenuItemUnlocked.IsVisible = true;
                _storyPlusMenuItemLocked.IsVisible = false;
            }
            else
            {
                _storyPlusMenuItemUnlocked.IsVisible = false;
                _storyPlusMenuItemLocked.IsVisible = true;
            }
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            // The exit timer matches the 0.5 second fade, so the game closes once the screen is
            // black.
            Application.FadeOut(Color.Black, 0.5f);
            Timer.Create(0.5f, false, tick => Application.Instance.Exit());
        }

        private void OnStoryMenuItemClicked(object sender, EventArgs e)
        {
            if (StoryClicked != null) StoryClicked(this, EventArgs.Empty);
        }

        private void OnStoryPlusMenuItemClicked(object sender, EventArgs e)
        {
            if (StoryPlusClicked != null) StoryPlusClicked(this, EventArgs.Empty);
        }

        private void OnNarrationsMenuItemClicked(object sender, EventArgs e)
        {
            if (NarrationsClicked != null) NarrationsClicked(this, EventArgs.Empty);
        }

        private void OnRankingsMenuItemClicked(object sender, EventArgs e)
        {
            if (RankingsClicked != null) RankingsClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// The panel starts fading in before subscribers hear of the click.
        /// </summary>
        private void OnControlsMenuItemClicked(object sender, EventArgs e)
        {
            SetControlsExplainedFocus();
            if (HowToClicked != null) HowToClicked(this, EventArgs.Empty);
        }

        private void OnCreditsMenuItemClicked(object sender, EventArgs e)
        {
            SetCreditsFocus();

            if (CreditsClicked != null) CreditsClicked(this, EventArgs.Empty);
        }

        private void OnControlsExplainedMenuBackButtonClicked(object sender, EventArgs e)
        {
            LoseControlsExplainedFocus(false);
            GameApplication app = (GameApplication) Application.Instance;
            app.SoundAndVibrationOnBackButtonClick();
            if (HowToBackClicked != null) HowToBackClicked(this, EventArgs.Empty);           
        }

        /// <summary>
        /// With immediate true the panel is hidden at once and this menu is neither shown nor
        /// focused again, so the caller must restore it; otherwise the panel fades from 1 to 0 over
        /// 0.5 seconds and this menu comes back when the fade ends.
        /// </summary>
        public void LoseControlsExplainedFocus(bool immediate)
        {
            // Focus is dropped before the fade so the panel ignores input while it fades out.
            _controlsExplainedMenu.LoseFocus();

            if(immediate)
            {
                _controlsExplainedMenu.IsVisible = false;
            }
            else
            {
                Interpolator.Create(1.0f, 0.0f, 0.5f, step => { _controlsExplainedMenu.Alpha = step.Value; },
                                    completed =>
                                        {
                                            _controlsExplainedMenu.IsVisible = false;
                                            SetFocus();
                                            IsVisible = true;
                                        });
            }
        }

        /// <summary>
        /// This menu hides right away, but the panel only takes focus when its 0.5 second fade-in
        /// ends, so input is ignored while it fades in.
        /// </summary>
        public void SetControlsExplainedFocus()
        {
            Interpolator.Create(0f, 1.0f, 0.5f, step => { _controlsExplainedMenu.Alpha = step.Value; },
                                completed => { _controlsExplainedMenu.SetFocus(); });

            IsVisible = false;
            _controlsExplainedMenu.IsVisible = true;
        }

        private void OnCreditsMenuBackButtonClicked(object sender, EventArgs e)
        {
            LoseCreditsFocus(false);
            GameApplication app = (GameApplication) Application.Instance;
            app.SoundAndVibrationOnBackButtonClick();
            if (CreditsBackClicked != null) CreditsBackClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only reachable in trial mode, since this handler is attached only then.
        /// </summary>
        private void OnTrialMenuItemClicked(object sender, EventArgs e)
        {
            SetTrialFocus();
        }

        /// <summary>
        /// Backing out of the trial panel is treated the same as cancelling the purchase.
        /// </summary>
        private void OnPurchaseCancelled(object sender, EventArgs e)
        {
            LoseTrialFocus(false);
        }

        /// <summary>
        /// Follows the same immediate or faded rules as LoseControlsExplainedFocus.
        /// </summary>
        public void LoseTrialFocus(bool immediate)
        {
            _trialMenu.LoseFocus();

            if (immediate)
            {
                _trialMenu.IsVisible = false;
            }
            else
            {
                Interpolator.Create(1.0f, 0.0f, 0.5f, step => { _trialMenu.Alpha = step.Value; },
                                    completed =>
                                        {
                                            _trialMenu.IsVisible = false;
                                            SetFocus();
                                            IsVisible = true;
                                        });
            }
        }

        public void SetTrialFocus()
        {
            Interpolator.Create(0f, 1.0f, 0.5f, step => { _trialMenu.Alpha = step.Value; },
                                completed => { _trialMenu.SetFocus(); });

            IsVisible = false;
            _trialMenu.IsVisible = true;
        }

        /// <summary>
        /// Once the game is bought, the unlock entry is hidden, unfocused and removed so it cannot
        /// be chosen again.
        /// </summary>
        private void OnPurchaseCompleted(object sender, EventArgs e)
        {
            LoseTrialFocus(false);
            _trialMenuItem.IsVisible = false;
            _trialMenuItem.LoseFocus();
            
            Remove(_trialMenuItem);
        }

        public void LoseCreditsFocus(bool immediate)
        {
            _creditsMenu.LoseFocus();

            if (immediate)
            {
                _creditsMenu.IsVisible = false;
            }
            else
            {
                Interpolator.Create(1.0f, 0.0f, 0.5f, step => { _creditsMenu.Alpha = step.Value; },
                                    completed =>
                                    {
                                        _creditsMenu.IsVisible = false;
                                        SetFocus();
                                        IsVisible = true;
                                    });
            }
        }

        public void SetCreditsFocus()
        {
            Interpolator.Create(0f, 1.0f, 0.5f, step => { _creditsMenu.Alpha = step.Value; },
                                completed => { _creditsMenu.SetFocus(); });

            IsVisible = false;
            _creditsMenu.IsVisible = true;
        }

        /// <summary>
        /// Positions are absolute screen coordinates; buttons are spaced 40 apart, with wider gaps
        /// before the trial entry and the exit entry.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_storyMenuItem);
            catalogue.Add(_storyPlusMenuItemLocked);
            catalogue.Add(_storyPlusMenuItemUnlocked);
            catalogue.Add(_highScoresMenuItem);
            catalogue.Add(_controlsMenuItem);
            catalogue.Add(_controlsExplainedMenu);
            catalogue.Add(_creditsMenuItem);
            catalogue.Add(_creditsMenu);

            if(Guide.IsTrialMode)
            {
                catalogue.Add(_trialMenuItem);
                catalogue.Add(_trialMenu);           
            }
            
            catalogue.Add(_exitMenuItem);

            _storyMenuItem.X = MainMenuConfig.mainMenuButtonX;
            _storyMenuItem.Y = MainMenuConfig.mainMenuStoryY;

            _storyPlusMenuItemUnlocked.X = MainMenuConfig.mainMenuButtonX;
            _storyPlusMenuItemUnlocked.Y = MainMenuConfig.mainMenuStoryPlusY;

            // The locked label is placed differently from the unlocked button, which offsets its
            // text through its skin.
            _storyPlusMenuItemLocked.X = 138;
            _storyPlusMenuItemLocked.Y = 300;
            // This shows only one STORY+ entry and never hides the other; UpdateUnlockedContent
            // sets both.
            if (((GameApplication) Application.GameState.Application).SaveGame.Difficulty > Difficulty.Normal)
            {
                _storyPlusMenuItemUnlocked.IsVisible = true;
            }
            else
            {
                _storyPlusMenuItemLocked.IsVisible = true;
            }

            _highScoresMenuItem.X = MainMenuConfig.mainMenuButtonX;
            _highScoresMenuItem.Y = MainMenuConfig.mainMenuHighscoreY;

            _controlsMenuItem.X = MainMenuConfig.mainMenuButtonX;
            _controlsMenuItem.Y = MainMenuConfig.mainMenuControlsY;

            _creditsMenuItem.X = MainMenuConfig.mainMenuButtonX;
            _creditsMenuItem.Y = MainMenuConfig.mainMenuCreditsY;

            if(Guide.IsTrialMode)
            {
                _trialMenuItem.X = MainMenuConfig.mainMenuButtonX;
                _trialMenuItem.Y = MainMenuConfig.mainMenuTrialY;       
            }

            _exitMenuItem.X = MainMenuConfig.mainMenuButtonX;
            _exitMenuItem.Y = MainMenuConfig.mainMenuExitY;
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
