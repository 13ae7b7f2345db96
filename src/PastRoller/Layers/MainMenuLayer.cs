/*
 * Runs the main menu, which owns a root screen, two level-selection screens (Normal and Plus
 * difficulty) and a high-scores screen, and switches between them with a sliding, fading
 * transition. The constructor wires every screen event, preloads each screen, and waits for the
 * game state's LoadingCompleted before adding the screens to the GUI manager. Buttons on the root
 * slide the chosen screen in and swap the on-screen button tips, and the back handlers slide back
 * to the root. Choosing a level detaches every handler and passes the level, the difficulty and
 * the current speed multiplier to the game state.
 */
using System;
using PastRoller.UI;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;


namespace PastRoller.Layers
{
    public class MainMenuLayer : Layer
    {
        #region Constants

        /// <summary>
        /// Hidden screens sit 500 px to the left. The transition in MenuTransition also uses this
        /// value.
        /// </summary>
        private const int MenuHiddenXCoordinate = -500;
        /// <summary>
        /// Transitions interpolate X between this shown position and the hidden one.
        /// </summary>
        private const int MenuShownXCoordinate = 0;

        #endregion

        #region Attributes

        private RootMainMenu _rootMainMenu;
        private LevelSelectionMenu _storyMenu;
        private LevelSelectionMenu _storyPlusMenu;
        private HighScoresMenu _highScoresMenu;
        /// <summary>
        /// Each interpolator is non-null while its slide runs. MenuTransition refuses to start
        /// while either is set, and each one is cleared in its own completion callback.
        /// </summary>
        private Interpolator _hideMenuTransitionInterpolator;
        private Interpolator _showMenuTransitionInterpolator;
        /// <summary>
        /// This speed multiplier is handed to OnLevelSelected. It is 1.0 for Story and 1.25 for
        /// Story Plus, and the two Story Plus cheat codes raise it to 1.5 or 1.75.
        /// </summary>
        private float _speedUp;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="gameState"></param>
        public MainMenuLayer(GameState gameState)
            : base(gameState)
        {
            _speedUp = 1.0f;

            _rootMainMenu = new RootMainMenu()
            {
                X = MenuShownXCoordinate
            };
            _rootMainMenu.StoryClicked += OnStoryButtonClicked;
            _rootMainMenu.StoryPlusClicked += OnStoryPlusButtonClicked;
            _rootMainMenu.RankingsClicked += OnRankingsButtonClicked;
            _rootMainMenu.HowToClicked += OnHowToClicked;
            _rootMainMenu.CreditsClicked += OnCreditsClicked;
            _rootMainMenu.HowToBackClicked += OnHowToBackClicked;
            _rootMainMenu.CreditsBackClicked += OnCreditsBackClicked;
            // Each screen is preloaded here but only added to the GUI manager in
            // OnGameStateLoadingComplete.
            base.GameState.PreLoad(_rootMainMenu);

            _storyMenu = new LevelSelectionMenu(Difficulty.Normal, GameConfig.MAX_LEVEL)
            {
                IsVisible = false,
                X = MenuHiddenXCoordinate
            };
            _storyMenu.LevelClicked += OnStoryLevelClicked;
            _storyMenu.BackButtonPressed += OnStoryLevelSelectionMenuBack;
            _storyMenu.BackClicked += OnStoryLevelSelectionMenuBack;
            base.GameState.PreLoad(_storyMenu);

            _storyPlusMenu = new LevelSelectionMenu(Difficulty.Plus, GameConfig.MAX_LEVEL)
            {
                IsVisible = false,
                X = MenuHiddenXCoordinate
            };
            _storyPlusMenu.CheatCodeXSuccess += OnStoryPlusCheatCodeXSuccess;
            _storyPlusMenu.CheatCodeYSuccess += OnStoryPlusCheatCodeYSuccess;
            _storyPlusMenu.LevelClicked += OnStoryPlusLevelClicked;
            _storyPlusMenu.BackButtonPressed += OnStoryPlusLevelSelectionMenuBack;
            _storyPlusMenu.BackClicked += OnStoryPlusLevelSelectionMenuBack;
            
            base.GameState.PreLoad(_storyPlusMenu);

            _highScoresMenu = new HighScoresMenu()
            {
                IsVisible = false,
                X = MenuHiddenXCoordinate
            };

            _highScoresMenu.BackButtonPressed += OnHighScoresMenuBackButtonClicked;
            _highScoresMenu.BackClicked += OnHighScoresMenuBackButtonClicked;
            base.GameState.PreLoad(_highScoresMenu);

            // The handler unsubscribes itself, so the screens are added to the GUI manager only
            // once.
            base.GameState.LoadingCompleted += OnGameStateLoadingComplete;
           
        }

        /// <summary>
        /// This undoes every subscription made in the constructor. It is called when a level is
        /// chosen, so later clicks and back presses no longer reach these handlers.
        /// </summary>
        private void ResetEvents()
        {
            _rootMainMenu.StoryClicked -= OnStoryButtonClicked;
            _rootMainMenu.StoryPlusClicked -= OnStoryPlusButtonClicked;
            _rootMainMenu.RankingsClicked -= OnRankingsButtonClicked;
            _rootMainMenu.HowToClicked -= OnHowToClicked;
            _rootMainMenu.CreditsClicked -= OnCreditsClicked;
            _rootMainMenu.HowToBackClicked -= OnHowToBackClicked;
            _rootMainMenu.CreditsBackClicked -= OnCreditsBackClicked;
            _storyMenu.LevelClicked -= OnStoryLevelClicked;
            _storyMenu.BackButtonPressed -= OnStoryLevelSelectionMenuBack;
            _storyMenu.BackClicked -= OnStoryLevelSelectionMenuBack;
            _storyPlusMenu.CheatCodeXSuccess -= OnStoryPlusCheatCodeXSuccess;
            _storyPlusMenu.CheatCodeYSuccess -= OnStoryPlusCheatCodeYSuccess;
            _storyPlusMenu.LevelClicked -= OnStoryPlusLevelClicked;
            _storyPlusMenu.BackButtonPressed -= OnStoryPlusLevelSelectionMenuBack;
            _storyPlusMenu.BackClicked -= OnStoryPlusLevelSelectionMenuBack;
            _highScoresMenu.BackButtonPressed -= OnHighScoresMenuBackButtonClicked;
            _highScoresMenu.BackClicked -= OnHighScoresMenuBackButtonClicked;
        }

        /// <summary>
        /// Every screen receives the same PlayerInput; the high-scores screen takes it through a
        /// property rather than a method.
        /// </summary>
        public void SetPlayerInput(PlayerInput playerInput)
        {
            _rootMainMenu.SetPlayerInput(playerInput);
            _storyMenu.SetPlayerInput(playerInput);
            _storyPlusMenu.SetPlayerInput(playerInput);
            _highScoresMenu.PlayerInput = playerInput;
        }

        public void UpdateUnlockedLevels()
        {
            _rootMainMenu.UpdateUnlockedContent();
            _storyMenu.UpdateUnlockedLevels();
            _storyPlusMenu.UpdateUnlockedLevels();
            _highScoresMenu.RefreshScores();
        }

        /// <summary>
        /// The main menu layer goes visible.
        /// </summary>
        public void Activate()
        {
            // Enable the layer
            IsVisible = true;

            // Do not show menu section containing dot
            _rootMainMenu.LoseCreditsFocus(true);
            _rootMainMenu.LoseControlsExplainedFocus(true);
            // The trial section is touched only in trial mode, which matches
            // OnGameStateLoadingComplete adding the trial screen only in that mode.
            if (Guide.IsTrialMode)
            {
                _rootMainMenu.LoseTrialFocus(true);
            }

            // Menu are ready to display on the next frame ( Fix "dispawn/respawn menu" )
            _storyMenu.LoseFocus();
            _storyPlusMenu.LoseFocus();
            _highScoresMenu.LoseFocus();
            // Every other screen loses focus before the root gets it, so focus ends up on the root
            // alone.
            _rootMainMenu.SetFocus();

            // Start point for transition
            _rootMainMenu.IsVisible = true;
            _storyMenu.IsVisible = false;
            _storyPlusMenu.IsVisible = false;
            _highScoresMenu.IsVisible = false;
            // X and Alpha are reset because an earlier transition that hid the root leaves it at
            // -500 with alpha near zero.
            _rootMainMenu.X = MenuShownXCoordinate;
            _rootMainMenu.Alpha = 1.0f;
        }

        /// <summary>
        /// The main menu layer goes invisible because an other menu is activated.
        /// </summary>
        public void Deactivate()
        {
            // All screens are hidden and all focus is cleared without any animation. Unlike
            // Activate, this leaves X and Alpha unchanged.
            IsVisible = false;

            // Used when we are not using MenuTransition
            _rootMainMenu.LoseCreditsFocus(true);
            _rootMainMenu.LoseControlsExplainedFocus(true);
            if (Guide.IsTrialMode)
            {
                _rootMainMenu.LoseTrialFocus(true);
            }
            _rootMainMenu.IsVisible = false;
            _storyMenu.IsVisible = false;
            _storyPlusMenu.IsVisible = false;
            _highScoresMenu.IsVisible = false;

            _storyMenu.LoseFocus();
            _storyPlusMenu.LoseFocus();
            _highScoresMenu.LoseFocus();
            _rootMainMenu.LoseFocus();
        }

        public void SetCreditsFocus()
        {
            _rootMainMenu.SetCreditsFocus();
        }

        private void OnStoryLevelSelectionMenuBack(object sender, EventArgs e)
        {
            // If a transition is already running, MenuTransition does nothing, but the sound and
            // the default button tips below still run.
            MenuTransition(_storyMenu, _rootMainMenu);
            ((GameApplication)GameState.Application).SoundAndVibrationOnBackButtonClick();
            (GameState as MainMenuGameState).ActivateDefaultButtons();
        }

        private void OnStoryPlusLevelSelectionMenuBack(object sender, EventArgs e)
        {
            // The cheat code is switched off before sliding back, but _speedUp keeps any cheat
            // value until Story or Story Plus is opened again, which resets it.
            _storyPlusMenu.DeactivateCheatCode();
            MenuTransition(_storyPlusMenu, _rootMainMenu);
            ((GameApplication)GameState.Application).SoundAndVibrationOnBackButtonClick();
            (GameState as MainMenuGameState).ActivateDefaultButtons();
        }

        private void OnHighScoresMenuBackButtonClicked(object sender, EventArgs e)
        {
            MenuTransition(_highScoresMenu, _rootMainMenu);
            ((GameApplication)GameState.Application).SoundAndVibrationOnBackButtonClick();
            (GameState as MainMenuGameState).ActivateDefaultButtons();
        }

        private void OnStoryButtonClicked(object sender, EventArgs e)
        {
            // Resetting here discards any multiplier left over from a Story Plus cheat code.
            _speedUp = 1.0f;

            MenuTransition(_rootMainMenu, _storyMenu);

            // Update tips
            // 2011/07/26: a bug has became with the trial version on X360,
            //             if B has to be the only tip displayed, I get a crash !
            string[] tipTexts = new string[4] { "NEXT", "BACK", "", "" };
            (GameState as MainMenuGameState).ActivateButtons(ButtonsLayer.ScreenButton.A | ButtonsLayer.ScreenButton.B, tipTexts);
        }

        private void OnStoryPlusButtonClicked(object sender, EventArgs e)
        {
            // Each entry into Story Plus starts at 1.25, so a cheat code must be entered again
            // after backing out.
            _speedUp = 1.25f;

            MenuTransition(_rootMainMenu, _storyPlusMenu);

            // Update tips
            // 2011/07/26: a bug has became with the trial version on X360,
            //             if B has to be the only tip displayed, I get a crash !
            string[] tipTexts = new string[4] { "NEXT", "BACK", "", "" };
            (GameState as MainMenuGameState).ActivateButtons(ButtonsLayer.ScreenButton.A | ButtonsLayer.ScreenButton.B, tipTexts);
        }

        private void OnRankingsButtonClicked(object sender, EventArgs e)
        {
            MenuTransition(_rootMainMenu, _highScoresMenu);

            string[] tipTexts = new string[4] { "", "BACK", "", "" };
            (GameState as MainMenuGameState).ActivateButtons(ButtonsLayer.ScreenButton.B, tipTexts);
        }

        /// <summary>
        /// How-to and credits change only the button tips and run no MenuTransition, since those
        /// screens belong to the root menu.
        /// </summary>
        private void OnHowToClicked(object sender, EventArgs e)
        {
            string[] tipTexts = new string[4] { "", "BACK", "", "" };
            (GameState as MainMenuGameState).ActivateButtons(ButtonsLayer.ScreenButton.B, tipTexts);
        }

        private void OnCreditsClicked(object sender, EventArgs e)
        {
            string[] tipTexts = new string[4] { "", "BACK", "", "" };
            (GameState as MainMenuGameState).ActivateButtons(ButtonsLayer.ScreenButton.B, tipTexts);
        }

        private void OnHowToBackClicked(object sender, EventArgs e)
        {
            (GameState as MainMenuGameState).ActivateDefaultButtons();
        }

        private void OnCreditsBackClicked(object sender, EventArgs e)
        {
            (GameState as MainMenuGameState).ActivateDefaultButtons();
        }

        private void OnStoryLevelClicked(object sender, EventArgs e)
        {
            // Handlers are detached before the game state is notified, so further clicks during
            // level loading reach nothing. The sender is cast to LevelSelectionButton, and its Tag
            // is passed on as the level.
            ResetEvents();
            (GameState as MainMenuGameState).OnLevelSelected((sender as LevelSelectionButton).Tag, Difficulty.Normal, _speedUp);
        }

        private void OnStoryPlusCheatCodeXSuccess(object sender, EventArgs e)
        {
            ((GameApplication)GameState.Application).SoundAndVibrationOnButtonClick();
            // The Y cheat sets 1.75 instead, so whichever cheat succeeded last decides the
            // multiplier.
            _speedUp = 1.5f;
        }

        private void OnStoryPlusCheatCodeYSuccess(object sender, EventArgs e)
        {
            ((GameApplication)GameState.Application).SoundAndVibrationOnButtonClick();
            _speedUp = 1.75f;
        }

        private void OnStoryPlusLevelClicked(object sender, EventArgs e)
        {
            ResetEvents();
            (GameState as MainMenuGameState).OnLevelSelected((sender as LevelSelectionButton).Tag, Difficulty.Plus, _speedUp);
        }

        /// <summary>
        /// The hidden screen slides from X 0 to -500 while its alpha falls from 1 toward 0, and the
        /// shown screen slides from -500 to 0 while its alpha rises, both over 0.15. The shown
        /// screen becomes visible at once but gets focus only when its slide completes, and the
        /// hidden one turns invisible only when its own slide completes.
        /// </summary>
        private void MenuTransition(Screen hideMenu, Screen showMenu)
        {
            // Do not trigger the action if a transition is already occurring
            if (_hideMenuTransitionInterpolator == null && _showMenuTransitionInterpolator == null)
            {
                _hideMenuTransitionInterpolator = Interpolator.Create(MenuShownXCoordinate, MenuHiddenXCoordinate, 0.15f
                  , step =>
                  {
                      hideMenu.X = (int)step.Value;
                      hideMenu.Alpha = 1.0f - step.Progress;
                  }
                  , completed =>
                  {
                      _hideMenuTransitionInterpolator = null;
                      hideMenu.IsVisible = false;
                  }
                 );

                showMenu.IsVisible = true;

                _showMenuTransitionInterpolator = Interpolator.Create(MenuHiddenXCoordinate, MenuShownXCoordinate, 0.15f
                  , step =>
                  {
                      showMenu.X = (int)step.Value;
                      showMenu.Alpha = step.Progress;
                  }
                  , completed =>
                  {
                      _showMenuTransitionInterpolator = null;
                      showMenu.SetFocus();
                  }
                 );
            }
        }

        private void OnGameStateLoadingComplete(object sender, EventArgs e)
        {
            base.GameState.LoadingCompleted -= OnGameStateLoadingComplete;

            IGuiManager guiManager = base.GameState.SunBurn.GetManager<IGuiManager>(true);
            // Setup menu
            guiManager.AddScreen(_rootMainMenu);
            guiManager.AddScreen(_rootMainMenu.ControlsExplainedMenu);
            guiManager.AddScreen(_rootMainMenu.CreditsMenu);
            // The trial screen is added only if trial mode is on when loading completes.
            if (Guide.IsTrialMode)
            {
                guiManager.AddScreen(_rootMainMenu.TrialMenu);
            }
            guiManager.AddScreen(_storyMenu);
            guiManager.AddScreen(_storyPlusMenu);
            guiManager.AddScreen(_highScoresMenu);
        }

        #endregion
    }
}
