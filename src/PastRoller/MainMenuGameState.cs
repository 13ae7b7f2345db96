/*
 * Runs the main menu. Initialize builds the background, press-start, menu, log-off and
 * button-prompt layers. When loading completes, the state shows the menu directly, starts player
 * identification, or replays a log-off that arrived while it was still loading. The constructor
 * subscribes to session-manager events, and Dispose removes those subscriptions. Choosing a level
 * fades the screen out and, one second later, loads either a narration state or a play state
 * behind a loading state.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using PastRoller.Layers;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace PastRoller
{
    /// <summary>
    /// MainMenuGameState is the first type of GameState which contains:
    ///         MenuBackground - Title screen, main menu, high score board in one image
    ///          PressStart - Press START text over the MenuBackground screen
    ///          MainMenu - Menu item over the title screen image
    ///          PlayerLogOff - Trigger when a player choose to logoff in midle of the game
    ///
    /// </summary>
    public partial class MainMenuGameState : GameState
    {
        #region Fields

        /// <summary>
        /// When true, loading completion goes straight to ShowMenu instead of starting player
        /// identification.
        /// </summary>
        private readonly bool _skipStartScreen;
        /// <summary>
        /// Not readonly because replaying a pending log-off turns it off.
        /// </summary>
        private bool _showCredits;
        private MainMenuLayer _mainMenuLayer;
        private PressStartLayer _pressStartLayer;
        private MenuBackgroundLayer _titleScreenLayer;
        private PlayerLogOffLayer _playerLogOffLayer;
        private ButtonsLayer _buttonsLayer;
        /// <summary>
        /// Holds the arguments of a log-off received before loading finished, so OnLoadingCompleted
        /// can pass them back to OnPlayerLogOff.
        /// </summary>
        private IdentifiedPlayerEventArgs _identifiedPlayerEventArgs;
        protected bool _isLogOffDuringLoading;
        private bool disposed;

        #endregion

        #region Constructors

        public MainMenuGameState(Application application, bool skipStartScreen, bool showCredits)
            : base("Main Menu", application)
        {
            _skipStartScreen = skipStartScreen;
            _showCredits = showCredits;
            _isLogOffDuringLoading = false;

            // These handlers are attached before Initialize runs and are removed only by
            // Dispose(true), through ResetEvents.
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded += OnPlayerIdentificationEnded;
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff += OnPlayerLogOff;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The disposed flag makes the references clear and the event removal run once, while
        /// base.Dispose is still called on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _mainMenuLayer = null;
                    _pressStartLayer = null;
                    _titleScreenLayer = null;
                    _playerLogOffLayer = null;
                    _buttonsLayer = null;

                    ResetEvents();
                }
                disposed = true;
            }

            base.Dispose(disposing);
        }

        private void ResetEvents()
        {
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded -= OnPlayerIdentificationEnded;
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= OnPlayerLogOff;
        }

        #endregion

        #region Overrides

        public override void Initialize()
        {
            GC.Collect();

            (Application as GameApplication).PlayMainThemeSong();

            _titleScreenLayer = new MenuBackgroundLayer(this) { IsVisible = true, Alpha = 1 };
            AddLayer(_titleScreenLayer);
                
            // The press-start prompt is hidden from the start when the start screen is skipped.
            _pressStartLayer = new PressStartLayer(this) { IsVisible = !_skipStartScreen };
            AddLayer(_pressStartLayer);

            _mainMenuLayer = new MainMenuLayer(this);
            // The menu is built inactive and stays hidden until ShowMenu activates it.
            _mainMenuLayer.Deactivate();
            AddLayer(_mainMenuLayer);

            _playerLogOffLayer = new PlayerLogOffLayer(this);
            AddLayer(_playerLogOffLayer);

            _buttonsLayer = new ButtonsLayer(this);
            AddLayer(_buttonsLayer);
        }

        /// <summary>
        /// Passes the request straight through to the buttons layer, so texts needs four entries in
        /// the order A, B, X, Y.
        /// </summary>
        public void ActivateButtons(ButtonsLayer.ScreenButton buttons, string[] texts)
        {
            _buttonsLayer.Activate(buttons, texts);
        }

        public void ActivateDefaultButtons()
        {
            // Only the A flag is set, so the empty strings fill the B, X and Y slots without being
            // shown.
            var texts = new[] { "NEXT", "", "", "" };
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.A, texts);
        }

        public void ActivateCreditsButtons()
        {
            var texts = new[] { "", "BACK", "", "" };
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.B, texts);
        }

        private void OnPlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {
            // A log-off with no identified player is always handled, and so is one from the
            // current player's pad; a log-off from any other pad is ignored.
            if (e.IdentifiedPlayer == null || e.IdentifiedPlayer.Input.PlayerIndex == GameApplication.PlayerInput.PlayerIndex)
            {
                if (IsLoadingComplete)
                {
                    Application.SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded +=OnPlayerIdentificationEnded;

                    _buttonsLayer.Deactivate();
                    _mainMenuLayer.Deactivate();
                    // The log-off message is shown for 5 seconds, matching the timer below. At 5 s
                    // the screen fades in and the press-start prompt returns, and at 6 s player
                    // identification starts again.
                    _playerLogOffLayer.Activate(5);

                    //launch main menu fade in
                    Timer.Create(5f, false, waitingForTimer =>
                                                {
                                                    Application.FadeIn(Color.Black, 1f);
                                                    _pressStartLayer.Activate();

                                                    //launch login player identification
                                                    Timer.Create(1f, false, tick =>
                                                    {
                                                        Application.SunBurn.GetManager<ISessionManager>(true).BeginPlayerIdentification();
                                                    });
                                                });
                }
                else
                {
                    // The log-off is stored and handled in OnLoadingCompleted once the layers are
                    // ready.
                    _identifiedPlayerEventArgs = e;
                    _isLogOffDuringLoading = true;
                }
            }
        }

        /// <summary>
        /// Display the menu according to the target platform
        /// and hide the other layer showing press start message
        /// </summary>
        public void ShowMenu()
        {
            _pressStartLayer.Deactivate();
            _mainMenuLayer.SetPlayerInput(GameApplication.PlayerInput);
            _mainMenuLayer.UpdateUnlockedLevels();
            _mainMenuLayer.Activate();

            // The credits path focuses the credits entry and shows only the B "BACK" prompt;
            // otherwise only the A "NEXT" prompt is shown.
            if (_showCredits)
            {
                _mainMenuLayer.SetCreditsFocus();
                ActivateCreditsButtons();
            }
            else
            {
                ActivateDefaultButtons();
            }
        }

        /// <summary>
        /// This is the main transition that will fade out the main menu and
        /// go to some specific level loading. 
        /// </summary>
        /// <param name="level"></param>
        /// <param name="difficulty"></param>
        /// <param name="speedUp"></param>
        public void OnLevelSelected(int level, Difficulty difficulty, float speedUp)
        {
            // In trial mode, any level above 1 returns without fading, so the selection is
            // ignored.
            if (Guide.IsTrialMode && level > 1)
                return;

            // The 1 second fade matches the 1 second timer, so the next state is loaded only after
            // the screen is black. The intro and outro levels load a narration state with default
            // life, and every other level loads a play state.
            Application.FadeOut(Color.Black, 1f);

            Timer.Create(1f, false, tick =>
                                        {
                                            // level 0 and 5 are different gamestates
                                            if (level == GameConfig.INTRO_LEVEL || level == GameConfig.OUTRO_LEVEL) // Narration
                                                Application.LoadGameState(new NarrationGameState(Application, level, GameConfig.DEFAULT_LIFE, false, difficulty, speedUp), new LevelLoadingGameState(Application, level));
                                            else                          // Main gameplay levels
                                                Application.LoadGameState(new PlayGameState(Application, level, difficulty, speedUp), new LevelLoadingGameState(Application, level));
                                        });
        }

        /// <summary>
        /// The main menu newly loaded, display the main menu 
        /// layer and hide the others
        /// </summary>
        protected override void OnLoadingCompleted()
        {
            // The base class handles completion first, before this state chooses which screen to
            // show.
            base.OnLoadingCompleted();

            // _showCredits is cleared so that a later ShowMenu shows the default buttons rather
            // than the credits view.
            if (_isLogOffDuringLoading)
            {
                //reset state
                _showCredits = false;

                //handle pending logoff
                OnPlayerLogOff(this, _identifiedPlayerEventArgs);
            }
            else
            {
                Application.FadeIn(Color.Black, 1f);

                //check if already start for PC user
                if (_skipStartScreen)
                {
                    ShowMenu();
                }
                else
                {
                    // The menu is not shown here; it waits for identification to finish.
                    Application.SunBurn.GetManager<ISessionManager>(true).BeginPlayerIdentification();
                }
            }
        }
        #endregion
    }
}
