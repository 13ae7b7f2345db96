/*
 * Runs the in-level game states. A base state opens a single-player session, records the furthest
 * level reached and turns a controller log-off into a timed return to the main menu. A play state
 * drives one level through the title, play, scoring and narration screens. The play state works
 * through repeating one-second timers: first it waits for the session to exist, then for loading
 * to finish, then for the player to accept the title, and each wait stops early once a log-off
 * flag is set. Leaving a level goes through closing the session, after which OnSessionClosed reads
 * Level and loads the next state a second later.
 */
using System;
using PastRoller.Layers;
using PastRoller.Managers;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Indiefreaks.Xna.Rendering.Camera;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework.GamerServices;

namespace PastRoller
{
    /// <summary>
    /// Shared base for level states; subclasses supply session pause and resume, and what happens
    /// after the session closes.
    /// </summary>
    public abstract class BaseGameState : GameState
    {
        /// <summary>
        /// Multiplier handed to the ball and used to scale the camera stiffness in the play state.
        /// </summary>
        public float SpeedUp
        {
            get; 
            protected set; 
        }

        /// <summary>
        /// Initialize clamps this to 1 in trial mode, and OnReturnToMainMenu overwrites it with
        /// NONE_LEVEL to steer OnSessionClosed.
        /// </summary>
        public int Level 
        { 
            get; 
            protected set; 
        }

        /// <summary>
        /// True from the player accepting the level title until the run stops through game over,
        /// end of level, log-off or session end; Update uses it to choose between pause handling
        /// and menu-screen input.
        /// </summary>
        public bool GameStarted
        {
            get; 
            protected set; 
        }

        protected readonly Difficulty _difficulty;

        private PlayerLogOffLayer _playerLogOffLayer;
        protected ButtonsLayer _buttonsLayer;

        /// <summary>
        /// Passed to the main menu state on return; it stays true except after a log-off, so only
        /// that path does not skip the press-start step.
        /// </summary>
        protected bool _onReturnToMainMenuSkipPressStart;

        /// <summary>
        /// Keeps a log-off that arrived before loading finished, so OnLoadingCompleted can replay
        /// it with the same arguments.
        /// </summary>
        private IdentifiedPlayerEventArgs _identifiedPlayerEventArgs;
        protected bool _isLogOffDuringLoading;

        /// <summary>
        /// Set once a log-off is handled; the polling timers and Update stop their work while it is
        /// true.
        /// </summary>
        protected bool _isLogOff;

        /// <summary>
        /// Handlers are registered at construction, before Initialize; ResetEvents in Dispose
        /// removes them through the same manager lookups.
        /// </summary>
        public BaseGameState(Application application, int level, Difficulty difficulty, float speedUp)
            : base("LannoRix", application, false, GameConfig.GameResolutionWidth, GameConfig.GameResolutionHeight, DetailPreference.Low, DetailPreference.Low)
        {
            Level = level;
            SpeedUp = speedUp;
            _difficulty = difficulty;

            _onReturnToMainMenuSkipPressStart = true;

            _isLogOffDuringLoading = false;

            // Our game is a single player session
            SunBurn.GetManager<ISessionManager>().CreateSinglePlayerSession();

            // Handling session events
            SunBurn.GetManager<ISessionManager>().SessionClosed += OnSessionClosed;

            // Handling player events
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff += OnPlayerLogOff;
        }

        private bool disposed = false;

        /// <summary>
        /// The disposed flag makes the events unhook once even if Dispose is called again; the base
        /// Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    _playerLogOffLayer = null;
                    _buttonsLayer = null;

                    // Without unhooking, the session manager would still hold delegates to this
                    // state and could call its handlers after it is gone.
                    ResetEvents();
                }

                // Note disposing has been done.
                disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This is private to this class; the play state has its own ResetEvents for its extra
        /// subscriptions, and each Dispose calls its own.
        /// </summary>
        private void ResetEvents()
        {
            // Handling session events
            SunBurn.GetManager<ISessionManager>().SessionClosed -= OnSessionClosed;

            // Handling player events
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= OnPlayerLogOff;
        }

        /// <summary>
        /// PlayGameState calls base.Initialize last, so these two layers are added after the play
        /// layers.
        /// </summary>
        public override void Initialize()
        {
            _playerLogOffLayer = new PlayerLogOffLayer(this);
            AddLayer(_playerLogOffLayer);

            _buttonsLayer = new ButtonsLayer(this) { IsVisible = false };
            AddLayer(_buttonsLayer);

            SaveGame saveGame = ((GameApplication)Application).SaveGame;

            // Trial mode caps play at level 1 before the max-level record is written, so a trial
            // never records a level beyond 1.
            if (Guide.IsTrialMode)
            {
                if (Level > 1)
                    Level = 1;
            }

            // Records the furthest level reached per difficulty and writes the save only when it
            // rises: with a stored 2, starting level 3 saves 3, while starting level 1 saves
            // nothing.
            if (saveGame.GetMaxLevel(_difficulty) < Level)
            {
                saveGame.SetMaxLevel(_difficulty, Level);
                saveGame.Save();
            }
        }

        private void OnPlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {
            // When the event names a player, only the one on this game's controller matters; an
            // event with no identified player is always handled.
            if (e.IdentifiedPlayer != null)
            {
                if (e.IdentifiedPlayer.Input.PlayerIndex != GameApplication.PlayerInput.PlayerIndex)
                    return;
            }

            // During loading, the arguments are stored and OnLoadingCompleted calls back into this
            // method once loading is complete.
            if (IsLoadingComplete == false)
            {
                _identifiedPlayerEventArgs = e;
                _isLogOffDuringLoading = true;
                return;
            }

            _isLogOff = true;

            GameStarted = false;

            PauseSession();

            // Clearing the time-event and marker managers stops the level's timed events and
            // markers while the log-off screen is up.
            Application.SunBurn.GetManager<TimeEventManager>().Reset();
            Application.SunBurn.GetManager<MarkerManager>().Reset();

            // The log-off layer gets an argument of 5, the same as the five-second timer that
            // follows.
            _playerLogOffLayer.Activate(5);

            Timer.Create(5f, false, delegate(Timer waitingForTimer)
            {
                // A log-off return does not skip the main menu's press-start step.
                _onReturnToMainMenuSkipPressStart = false;

                OnReturnToMainMenu();
            });
        }

        /// <summary>
        /// Continues after a completed level by fading the screen and music out and closing the
        /// session; Level is left unchanged and OnSessionClosed passes it to the narration state.
        /// </summary>
        public void OnNextLevel()
        {
            Application.FadeOut(Color.Black, 1f);

            // Interpolates MediaPlayer.Volume from 1 down to 0 and stops playback once the
            // interpolation completes.
            Interpolator.Create(1f, 0, 0.1f, (step) => { MediaPlayer.Volume = step.Value; }, (completed) =>
            {
                MediaPlayer.Stop();
            });

            // Closing raises SessionClosed, which runs the subclass's OnSessionClosed.
            Application.SunBurn.GetManager<ISessionManager>().CloseSession();
        }

        public void OnReturnToMainMenu()
        {
            Application.FadeOut(Color.Black, 1f);

            // NONE_LEVEL marks "go to main menu" for OnSessionClosed, which checks for it
            // instead of a level number.
            Level = GameConfig.NONE_LEVEL;

            Application.SunBurn.GetManager<ISessionManager>().CloseSession();
        }

        protected void ActivateNextButton()
        {
            // There is one label per screen button; empty strings fill the slots of buttons that
            // are not activated.
            string[] buttonTexts = new string[] { "NEXT", "", "", "" };
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.A, buttonTexts);
        }

        protected void ActivateRetryAndMainMenuButtons()
        {
            string[] buttonTexts = new string[] { "RETRY", "MAIN MENU", "", "" };
            // Only the second entry is non-zero, shifting the B button by -100 while A keeps its
            // place.
            int[] buttonsOffsets = new int[] { 0, -100, 0, 0 };
            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.A | ButtonsLayer.ScreenButton.B, buttonTexts, buttonsOffsets);
        }

        /// <summary>
        /// Replays a log-off that came during loading; GameStarted is cleared first so that run
        /// input stays off.
        /// </summary>
        protected override void OnLoadingCompleted()
        {
            base.OnLoadingCompleted();

            if (_isLogOffDuringLoading)
            {
                GameStarted = false;

                OnPlayerLogOff(this, _identifiedPlayerEventArgs);
            }
        }

        //----

        protected abstract void OnSessionClosed(object sender, EventArgs e);

        /// <summary>
        /// The base calls PauseSession on log-off, which can happen before a session has created a
        /// player.
        /// </summary>
        protected abstract void PauseSession();
        protected abstract void ResumeSession();
    }

    /// <summary>
    /// Runs one playable level: it owns the ball, the player agent, the camera and the HUD,
    /// game-over and pause layers, and moves through title, play, scoring and narration.
    /// </summary>
    public class PlayGameState : BaseGameState
    {
        /// <summary>
        /// Where the ball is placed when play begins and on retry; OnSessionStarted and OnTryAgain
        /// read it.
        /// </summary>
        public Vector3 SpawnPoint { get; set; }

        /// <summary>
        /// Created by each session start and attached to PlayerBall as a component; it is null
        /// until the first start.
        /// </summary>
        public PastRoller.Logic.Player Player { get; set; }

        public PastRoller.SceneEntities.PlayerBall PlayerBall { get; set; }

        //----

        private HUDLayer _hudLayer;

        private GameOverLayer _gameOverLayer;
        private PauseLayer _pauseLayer;

        private GameLayer _gameLayer;

        private ChaseCamera3D _camera;

        //----

        public PlayGameState(Application application, int level, Difficulty difficulty, float speedUp)
            : base(application, level, difficulty, speedUp)
        {
            GameStarted = false;

            // A controller disconnect opens the pause menu; ResetEvents unhooks this handler.
            GameApplication.PlayerInput.Disconnected += OnDisconection;
        }

        private bool disposed = false;

        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    ResetEvents();

                    // The game layer's repository is disposed and then emptied, so the layer no
                    // longer holds its entries.
                    _gameLayer.Repository.Dispose();
                    _gameLayer.Repository.Clear();

                    _hudLayer = null;
                    _gameOverLayer = null;
                    _pauseLayer = null;

                    _gameLayer = null;

                    // The camera target is cleared before the camera is dropped, so the camera no
                    // longer refers to the ball.
                    _camera.TargetEntity = null;
                    _camera = null;

                    Player = null;
                    PlayerBall = null;
                }

                // Note disposing has been done.
                disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes the controller handler and, if a session still exists, this state's session
        /// handlers; it runs before the base class removes its own.
        /// </summary>
        private void ResetEvents()
        {
            GameApplication.PlayerInput.Disconnected -= OnDisconection;

            if (SessionManager.CurrentSession != null)
            {
                SessionManager.CurrentSession.Starting -= OnSessionStarting;
                SessionManager.CurrentSession.Started -= OnSessionStarted;
                SessionManager.CurrentSession.Ended -= OnSessionEnded;
            }
        }

        private void OnDisconection(object sender, EventArgs e)
        {
            ShowPauseMenu();
        }

        /// <summary>
        /// Stops the run and shows the game-over layer; PauseSession then sets the pause flag that
        /// OnTryAgain checks.
        /// </summary>
        public void OnGameOver()
        {
            GameStarted = false;

            // Display score and record
            _gameOverLayer.Activate();

            PauseSession();
        }

        public void ActivateLivePoints()
        {
            _hudLayer.ActivateLivePoints(Player.Multiplier, Player.LivePoints);
        }

        public void ActivateFeed(PastRoller.SceneEntities.Marker.MarkerState markerState)
        {
            _hudLayer.ActivateFeed(markerState);
        }

        public void ActivateControllerLocked()
        {
            _hudLayer.ActivateControllerLocked();
        }

        public void DeactivateControllerLocked()
        {
            _hudLayer.DeactivateControllerLocked();
        }

        public override void Initialize()
        {
            // The ball is built with SpeedUp and parked at x = -9999 until OnSessionStarted moves
            // it to SpawnPoint.
            PlayerBall = new PastRoller.SceneEntities.PlayerBall(SpeedUp)
            {
                World = Matrix.CreateTranslation(-9999, 0, 0),
                UpdateType = UpdateType.Automatic
            };
            PreLoad(PlayerBall);

            // Wait for SessionManager to create our first session
            Timer.Create(1f, true, delegate(Timer waitingForSessionCreated)
            {
                // CurrentSession may not be set right after the base constructor asks for a
                // session, so this repeating one-second timer waits for it, then subscribes and
                // starts it once; a log-off also ends the wait.
                if (SessionManager.CurrentSession != null)
                {
                    SessionManager.CurrentSession.Starting += OnSessionStarting;
                    SessionManager.CurrentSession.Started += OnSessionStarted;
                    SessionManager.CurrentSession.Ended += OnSessionEnded;

                    SessionManager.CurrentSession.StartSession();

                    waitingForSessionCreated.Stop();
                }
                else if (_isLogOffDuringLoading || _isLogOff)
                {
                    waitingForSessionCreated.Stop();
                }
            });

            //----

            _gameLayer = new GameLayer(this);
            // Layers are added in this order: game world, HUD, then the hidden game-over and pause
            // layers.
            AddLayer(_gameLayer);

            _hudLayer = new HUDLayer(this);
            AddLayer(_hudLayer);

            _gameOverLayer = new GameOverLayer(this) { IsVisible = false };
            AddLayer(_gameOverLayer);

            _pauseLayer = new PauseLayer(this) { IsVisible = false };
            AddLayer(_pauseLayer);

            //----

            _camera = new ChaseCamera3D(Application.GraphicsDevice.Viewport.AspectRatio);
            _camera.Position = Vector3.Zero;
            _camera.TargetPosition = Vector3.Zero;

            // Scales the camera stiffness by SpeedUp, e.g. 1.5 makes it half again as stiff, to
            // match the ball's speed.
            _camera.Stiffness *= SpeedUp;

            SunBurn.GetManager<ICameraManager>().Submit(_camera);

            //----

            Indiefreaks.Xna.Rendering.Particles.ParticleSystemManager particleSystemManager = SunBurn.GetManager<Indiefreaks.Xna.Rendering.Particles.ParticleSystemManager>();

            // Each particle effect the level may use is registered up front by its content path.
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/ballTrail"));

            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/markerA"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/markerB"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/markerX"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/markerY"));

            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/fall1"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/SmokeWar1"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/SmokeWar2"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/explosion1"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/BasicExplosion"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/bird1"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/fish1"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/bubble"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/firework1"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/nightclub1"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/markerTrailB"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/markerTrailX"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/butterfly"));
            particleSystemManager.SubmitParticleSystem(new Indiefreaks.Xna.Rendering.Particles.ParticleSystem("Particles/dust"));

            // base.Initialize runs last; it adds the log-off and buttons layers and applies the
            // trial-mode cap to Level.
            base.Initialize();
        }

        /// <summary>
        /// Input is ignored during or after a log-off, without a session, unless the session is
        /// Running or Ending, and before loading completes.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_isLogOffDuringLoading)
                return;

            if (_isLogOff)
                return;

            if (SessionManager.CurrentSession == null)
                return;

            // These nested checks let only the Running and Ending states through.
            if (SessionManager.CurrentSession.Status != SessionState.Running)
                if (SessionManager.CurrentSession.Status != SessionState.Ending)
                    return;

            if (IsLoadingComplete == false)
                return;

            // While playing, Back or Start toggles the pause menu, depending on the current pause
            // flag.
            if (GameStarted)
            {
                if (GameApplication.PlayerInput.Buttons.Back.IsPressed || GameApplication.PlayerInput.Buttons.Start.IsPressed)
                {
                    if (GameApplication.IsPaused)
                    {
                        HidePauseMenu();
                    }
                    else
                    {
                        ShowPauseMenu();
                    }
                }
            }

            // Outside a run, A or Start moves through the screens: the level title starts the run,
            // scoring shows the narration image with buttons, and narration goes on to the next
            // level or retries.
            if (GameStarted == false)
            {
                if (GameApplication.PlayerInput.Buttons.A.IsPressed || GameApplication.PlayerInput.Buttons.Start.IsPressed)
                {
                    // The three HUD flags are tested in this order, so a press acts on the first
                    // active screen only.
                    if (_hudLayer.LevelTitleActivated == true)
                    {
                        ((GameApplication)Application).SoundAndVibrationOnButtonClick();

                        GameStarted = true;
                    }
                    else if (_hudLayer.ScoringActivated == true)
                    {
                        ((GameApplication)Application).SoundAndVibrationOnButtonClick();

                        Application.FadeIn(Color.Black, 1f);

                        // With lives left the narration offers NEXT; with none it offers RETRY and
                        // MAIN MENU, matching the branch taken later on the narration screen.
                        _hudLayer.ActivateNarrationStartImage(Player.Lives);

                        if (Player.Lives > 0)
                            ActivateNextButton();
                        else
                            ActivateRetryAndMainMenuButtons();
                    }
                    else if (_hudLayer.NarrationActivated == true)
                    {
                        ((GameApplication)Application).SoundAndVibrationOnButtonClick();

                        // Lives above 0 go on to the next level; otherwise the same level is
                        // restarted.
                        if (Player.Lives > 0)
                            OnNextLevel();
                        else
                            OnTryAgain();
                    }
                }
                else if (GameStarted == false)
                {
                    // B returns to the main menu and is acted on only while the narration screen
                    // is active.
                    if (GameApplication.PlayerInput.Buttons.B.IsPressed)
                    {
                        if (_hudLayer.NarrationActivated == true)
                        {
                            ((GameApplication)Application).SoundAndVibrationOnBackButtonClick();

                            OnReturnToMainMenu();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unhooks the session, detaches the camera and the player agent, then after one second
        /// clears the managers and loads the next state.
        /// </summary>
        protected override void OnSessionClosed(object sender, EventArgs e)
        {
            SessionManager.CurrentSession.Starting -= OnSessionStarting;
            SessionManager.CurrentSession.Started -= OnSessionStarted;
            SessionManager.CurrentSession.Ended -= OnSessionEnded;

            _camera.TargetEntity = null;

            // Lives are read before the player component is removed from the ball, since the later
            // timer uses them; with no player agent (a log-off before the session started) none
            // are left.
            int lives = Player != null ? Player.Lives : 0;

            PlayerBall.Components.Remove(Player);

            Timer.Create(1f, false, delegate(Timer tick)
            {
                ((GameApplication)Application).ClearManagers();

                // Trial mode sends anything past level 1 to the main menu: with Level 2, Level
                // becomes NONE_LEVEL and the main-menu branch runs.
                if (Guide.IsTrialMode)
                {
                    if (Level > 1)
                        Level = GameConfig.NONE_LEVEL;
                }

                // A level in range loads the narration state only when lives remain; with 0 lives,
                // this timer loads no state.
                if (Level >= 1 && Level <= GameConfig.MAX_LEVEL) // 4 levels game
                {
                    if (lives > 0)
                        Application.LoadGameState(new NarrationGameState(Application, Level, lives, false, _difficulty, SpeedUp), new LevelLoadingGameState(Application, Level));
                }
                else if (Level == GameConfig.NONE_LEVEL)
                {
                    // The main menu goes through a loading state for MAIN_MENU and skips press
                    // start unless the return came from a log-off.
                    Application.LoadGameState(new MainMenuGameState(Application, _onReturnToMainMenuSkipPressStart, false), new LevelLoadingGameState(Application, GameConfig.MAIN_MENU));
                }
            });
        }

        protected void OnSessionStarting(object sender, EventArgs e)
        {
            // The player agent is bound to logical player one and added to the ball as a component
            // so it drives the ball; the agent of an earlier start (a retry) is removed first.
            PlayerBall.Components.Remove(Player);
            Player = SessionManager.CurrentSession.CreatePlayerAgent<PastRoller.Logic.Player>(SessionManager.GetIdentifiedPlayer(Indiefreaks.Xna.Logic.LogicalPlayerIndex.One));
            Player.Difficulty = _difficulty;

            PlayerBall.Components.Add(Player);
        }

        /// <summary>
        /// Ends any pause and shows the level title, then waits on two one-second timers: one for
        /// loading to finish so the ball and camera can be placed, one for the player to accept the
        /// title before the ball moves.
        /// </summary>
        protected void OnSessionStarted(object sender, EventArgs e)
        {
            GameApplication.EndPause();

            _buttonsLayer.Deactivate();

            //----

            _hudLayer.ActivateLevelTitle();

            Timer.Create(1f, true, delegate(Timer waitingForLoadingComplete)
            {
                // Placement waits for loading; a log-off ends the wait without placing anything.
                if (IsLoadingComplete && _isLogOffDuringLoading == false && _isLogOff == false)
                {
                    // The ball leaves its parked position for SpawnPoint, and the camera snaps to
                    // its offsets from there, so it does not sweep in from its old position.
                    PlayerBall.World = Matrix.CreateTranslation(SpawnPoint);
                    Vector3 position = PlayerBall.World.Translation;

                    _camera.TargetEntity = PlayerBall;
                    _camera.Position = position + _camera.DesiredPositionOffset;
                    _camera.TargetPosition = position + _camera.TargetPositionOffset;

                    // The ball is submitted to the scene after it has been placed at the spawn
                    // point.
                    SunBurn.ObjectManager.Submit(PlayerBall);

                    // The agent is enabled before the run starts; OnEndLevel checks Player.Enabled
                    // to tell whether a level is in progress.
                    Player.Enabled = true;

                    Timer.Create(1f, true, delegate(Timer tick)
                    {
                        // Each tick shows the HUD and the NEXT prompt again until Update sets
                        // GameStarted from the title screen; then the run begins and the timer
                        // stops.
                        if (_isLogOffDuringLoading == false && _isLogOff == false)
                        {
                            _hudLayer.IsVisible = true;
                            _buttonsLayer.IsVisible = true;
                            string[] buttonTexts = new string[] { "NEXT", "", "", "" };
                            _buttonsLayer.Activate(ButtonsLayer.ScreenButton.A, buttonTexts);

                            if (GameStarted)
                            {
                                Application.FadeIn(Color.Black, 1f);

                                _buttonsLayer.Deactivate();

                                PlayerBall.IsMoving = true;

                                _hudLayer.ActivateHUD();

                                // The restart and trail update act on the agent created in
                                // OnSessionStarting for this session.
                                Player.Restart();

                                PlayerBall.UpdateTrail(Player.Lives);

                                tick.Stop();
                            }
                        }
                        else
                        {
                            tick.Stop();
                        }
                    });

                    waitingForLoadingComplete.Stop();
                }
                else if (_isLogOffDuringLoading || _isLogOff)
                {
                    waitingForLoadingComplete.Stop();
                }
            });
        }

        /// <summary>
        /// Ending turns off run input and releases the camera from the ball.
        /// </summary>
        protected void OnSessionEnded(object sender, EventArgs e)
        {
            GameStarted = false;

            _camera.TargetEntity = null;
        }

        public void ShowPauseMenu()
        {
            _pauseLayer.Activate();

            PauseSession();
        }

        public void HidePauseMenu()
        {
            _pauseLayer.Deactivate();

            ResumeSession();
        }

        /// <summary>
        /// Pausing disables the player, if the session created one, and stops the ball together;
        /// ResumeSession undoes both.
        /// </summary>
        protected override void PauseSession()
        {
            GameApplication.BeginPause();

            if (Player != null)
                Player.Enabled = false;
            PlayerBall.IsMoving = false;
        }

        /// <summary>
        /// Undoes PauseSession: it clears the pause flag, enables the agent again and lets the ball
        /// move.
        /// </summary>
        protected override void ResumeSession()
        {
            GameApplication.EndPause();

            Player.Enabled = true;
            PlayerBall.IsMoving = true;
        }

        /// <summary>
        /// An ended session is simply started again; a paused one, from game over or the pause
        /// menu, is reset to the spawn point, ended and started one second later; in any other
        /// state nothing happens.
        /// </summary>
        public void OnTryAgain()
        {
            if (SessionManager.CurrentSession.Status == SessionState.Ended)
            {
                SessionManager.CurrentSession.StartSession();
            }
            else if (GameApplication.IsPaused)
            {
                _hudLayer.ActivateLevelTitle();

                PlayerBall.IsMoving = false;

                PlayerBall.World = Matrix.CreateTranslation(SpawnPoint);

                // Resetting these managers makes the level's timed events and markers start over
                // with the new run.
                Application.SunBurn.GetManager<TimeEventManager>().Reset();
                Application.SunBurn.GetManager<MarkerManager>().Reset();

                SessionManager.CurrentSession.EndSession();

                // Starting again is delayed by one second instead of coming right after
                // EndSession.
                Timer.Create(1f, false, delegate(Timer tick)
                {
                    SessionManager.CurrentSession.StartSession();
                });
            }
        }

        /// <summary>
        /// PauseSession clears Player.Enabled, so a second call while the same level end is in
        /// progress is ignored.
        /// </summary>
        public void OnEndLevel()
        {
            if (Player.Enabled)
            {
                GameStarted = false;

                PauseSession();

                Application.FadeOut(Color.Black, 1f);

                Timer.Create(1f, false, delegate(Timer tick)
                {
                    SaveGame saveGame = ((GameApplication)Application).SaveGame;

                    ShowScoring();

                    // A score is saved only for a signed-in player with points, and only when it
                    // ranks as a high score for this level and difficulty.
                    if (Player.IdentifiedPlayer != null && Player.Points > 0)
                    {
                        if (saveGame.IsHighScore(_difficulty, Level, Player.Points) == true)
                        {
                            _hudLayer.ActivateNewRecord();
                            saveGame.AddScore(Level, Player.IdentifiedPlayer.DisplayName, Player.Points, Player.Lives, _difficulty);
                            saveGame.Save();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Fades back in after OnEndLevel's fade-out and shows the scoring screen with a NEXT
        /// prompt, which Update handles through ScoringActivated.
        /// </summary>
        private void ShowScoring()
        {
            Application.FadeIn(Color.Black, 1f);

            _hudLayer.ActivateScoring();

            ActivateNextButton();
        }

        //-----

        protected override void OnLoadingCompleted()
        {
            // The base call runs first and replays any log-off that came during loading; the music
            // is then stopped and the HDR post processor added.
            base.OnLoadingCompleted();

            MediaPlayer.Stop();

            SunBurn.PostProcessManager.AddPostProcessor(new HighDynamicRangePostProcessor());

            // With a deferred log-off, the game layer and HUD are hidden, leaving the log-off
            // screen in view.
            if (_isLogOffDuringLoading)
            {
                _gameLayer.IsVisible = false;
                _hudLayer.Deactivate();
            }
        }
    }
}
