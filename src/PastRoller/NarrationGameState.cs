using System;
using System.Collections.Generic;
using LannoRix.Utils;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using PastRoller.Layers;
using PastRollerSharedContent;

namespace PastRoller
{
    /// <summary>
    /// NarrationGameState is a second type of GameState which contains the player's life, a reference to the current Level
    /// and to the Application, those informations are given by the constructor.
    /// It will display some story narration of the current level and some usefull informations about the gameplay
    /// of the next one.
    /// </summary>
    public class NarrationGameState : BaseGameState, IContentHost
    {
        #region Fields

        /// <summary>
        /// Remaining lives passed in by the caller; exactly 5 counts as a perfect life and unlocks
        /// the extra slides.
        /// </summary>
        private readonly int _life;
        private readonly bool _isPerfectLife;
        /// <summary>
        /// True only for levels 1 to 4; the intro (0) and the final narration (5) always show every
        /// slide.
        /// </summary>
        private readonly bool _isLevelGameState;
        /// <summary>
        /// A standalone narration returns to the main menu when its session closes instead of
        /// moving on to the next level.
        /// </summary>
        private readonly bool _standalone;
        private List<NarrationSlide> _narrationSlides;
        private List<NarrationLayer> _transitionLayers;
        /// <summary>
        /// Walks the narration layers in order; it is only valid after OnLoadingCompleted has
        /// filled the list.
        /// </summary>
        private List<NarrationLayer>.Enumerator _enumerator;
        /// <summary>
        /// Guards against handling another A press while a slide change or fade is still running.
        /// </summary>
        private bool narrationInProcessing;
        private TrialLayer _trialLayer;
        private bool disposed;

        #endregion

        #region Properties

        public Song NarrationSong
        {
            get; 
            private set;
        }

        #endregion

        #region Constructors

        public NarrationGameState(Application application, int level, int life, bool standalone, Difficulty difficulty, float speedUp)
            : base(application, level, difficulty, speedUp)
        {
            _life = life;
            _isPerfectLife = _life == GameConfig.MAX_LIFE;
            _standalone = standalone;
            _isLevelGameState = 1 <= level && level <= GameConfig.MAX_LEVEL;
            _narrationSlides = new List<NarrationSlide>();
            _transitionLayers = new List<NarrationLayer>();
            narrationInProcessing = false;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The song and enumerator are released only on an explicit dispose, and only on the first
        /// call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    NarrationSong.Dispose();
                    _enumerator.Dispose();
                }
                disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Re-start the main theme only if it's not already playing
        /// </summary>
        public void PlayNarrationSong()
        {
            // Leaves the song alone if it is already active, so moving between narrations never
            // restarts the music.
            if (MediaPlayer.Queue.ActiveSong == NarrationSong) return;

            MediaPlayer.IsRepeating = true;

            // Fades the volume from 1 to 0 over one second, switches songs, then fades back up
            // over one second, avoiding an abrupt cut.
            Interpolator.Create(1f, 0f, 1f, fadeout =>
            {
                MediaPlayer.Volume = fadeout.Value;
            }, fadeoutCompleted =>
            {
                MediaPlayer.Play(NarrationSong);

                Interpolator.Create(0f, 1f, 1f, fadein =>
                {
                    MediaPlayer.Volume = fadein.Value;
                });
            });
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Start the loading of resources
        /// </summary>
        public override void Initialize()
        {
            //make sure the managers are fresh and empty for each gamestate
            SunBurn.GetManager<IGuiManager>(true).Clear();

            // this fixes the critter bug (to continue with the game, we need to wait for the session to be created before starting it)
            Timer.Create(1, true, waitingForSessionCreated =>
                                      {
                                          // Polls every second until a session exists, then starts
                                          // it once and stops the timer.
                                          if(SessionManager.CurrentSession != null)
                                          {
                                              SessionManager.CurrentSession.StartSession();
                                              waitingForSessionCreated.Stop();
                                          }
                                      });

            // Start preloading content                    
            PreLoad(this);

            //this is dummy to lock LiveSession and avoid finishing the gamesession while playing
            if (Guide.IsTrialMode)
            {
                // Created hidden so the trial menu can be shown later without rebuilding the
                // layer.
                _trialLayer = new TrialLayer(this) { IsVisible = false };
                AddLayer(_trialLayer);
            }
            base.Initialize();

            // this flag needs to be after
            GameStarted = true;
        }

        /// <summary>
        /// Called by the SessionManager when a  a play session is closed.
        /// Use it to trigger a GameState.
        /// </summary>
        protected override void OnSessionClosed(object sender, EventArgs e)
        {
            // This is required in order to make the loading slide while returning to the main menu from x level
            Timer.Create(1.0f, false, tick =>
                                          {
                                              (Application as GameApplication).ClearManagers();

                                              // got to main menu if standalone narration
                                              if (_standalone)
                                              {
                                                  // A standalone narration always ends at the main
                                                  // menu, with the press-start screen skipped.
                                                  Application.LoadGameState(new MainMenuGameState(Application, true, false), new LevelLoadingGameState(Application, Level));
                                                  return;
                                              }

                                              // In trial mode anything past level 1 is redirected
                                              // through NONE_LEVEL, which sends the player to
                                              // the main menu.
                                              if (Guide.IsTrialMode && Level > 1)
                                                  Level = GameConfig.NONE_LEVEL;

                                              if (Level != GameConfig.OUTRO_LEVEL)
                                              {
                                                  // after each narration we go to the gameplay narration
                                                  // Default target is level 1, used when leaving the
                                                  // intro (level 0).
                                                  var nextLevel = 1;

                                                  // Level == 0, we got to the first level from the intro
                                                  if (Level == GameConfig.INTRO_LEVEL)
                                                  {
                                                      // Leaving the intro always loads level 1, so the
                                                      // lives value is not used here.
                                                      Application.LoadGameState(new PlayGameState(Application, nextLevel, _difficulty, SpeedUp), new LevelLoadingGameState(Application, 1));
                                                  }
                                                  // Normal case, passes from one Level to the next
                                                  else if (1 <= Level && Level < GameConfig.MAX_LEVEL) // If Level is of [1-3]
                                                  {
                                                      nextLevel = Level + 1;
                                                      Application.LoadGameState(new PlayGameState(Application, nextLevel, _difficulty, SpeedUp), new LevelLoadingGameState(Application, nextLevel));                                                    
                                                  }
                                                  // Level == 4, we got the last level narration,
                                                  // so we go to the final narration
                                                  else if (Level == GameConfig.MAX_LEVEL)
                                                  {
                                                      nextLevel = GameConfig.OUTRO_LEVEL;
                                                      // After level 4 the final narration (level 5)
                                                      // follows with 2 lives, as a normal narration rather
                                                      // than a standalone one.
                                                      Application.LoadGameState(new NarrationGameState(Application, nextLevel, GameConfig.DEFAULT_LIFE, false, _difficulty, SpeedUp), new LevelLoadingGameState(Application, Level));
                                                  }
                                                  // send the player release mode directly to the main menu even if it's a PlayMode narration
                                                  else if (Level == GameConfig.NONE_LEVEL)
                                                  {
                                                      Application.LoadGameState(new MainMenuGameState(Application, _onReturnToMainMenuSkipPressStart, false), new LevelLoadingGameState(Application, GameConfig.MAIN_MENU));
                                                  }  
                                              }
                                              else // play mode activated, we got to the mainmenu with full control
                                                  // There for, we lost all the surprise element of the game - which is cool ^^
                                              {
                                                  // Finishing the final narration sets Plus difficulty
                                                  // and saves it only if the difficulty changed, then
                                                  // opens the menu with credits shown.
                                                  var saveGame = (Application as GameApplication).SaveGame;
                                                  if (saveGame.Difficulty != Difficulty.Plus)
                                                  {
                                                      saveGame.Difficulty = Difficulty.Plus;
                                                      saveGame.Save();
                                                  }

                                                  Application.LoadGameState(new MainMenuGameState(Application, true, true), new LevelLoadingGameState(Application, Level));
                                              }
                                          });
        }

        /// <summary>
        /// Update the gamestate, load next narration on player inputs  
        /// </summary>
        /// <param name="gameTime">Elapsed time since the last update</param>
        public override void Update(GameTime gameTime)
        {
            if (!_isLogOffDuringLoading && !_isLogOff && GameStarted)
            {
                if (!narrationInProcessing)
                {
                    if (GameApplication.PlayerInput.Buttons.A.IsPressed)
                    {
                        narrationInProcessing = true;
                        (Application as GameApplication).SoundAndVibrationOnButtonClick();

                        // Next() returns false if the layer is inactive, its texts run out, or, in
                        // levels 1 to 4 without full lives, the life count reaches 0; while it returns
                        // true, the state stays on that layer and input is unlocked after half a second.
                        if (_enumerator.Current != null && _enumerator.Current.Next())
                        {
                            Timer.Create(0.5f, false, tick =>
                                                          {
                                                              narrationInProcessing = false;
                                                          });
                        }
                        else
                        {
                            var currentTransitionLayer = _enumerator.Current;
                            // Levels 1 to 4 go on to the following layers only with a perfect
                            // life; otherwise they skip straight to the next level.
                            if (!_isLevelGameState || (_isLevelGameState && _isPerfectLife))
                            {
                                if (_enumerator.MoveNext())
                                {
                                    //fade the screen out
                                    Application.FadeOut(Color.Black, .5f);
                                    // Layers are swapped after the 0.5 s fade-out, so the change
                                    // happens while the screen is black.
                                    Timer.Create(0.5f, false, tick =>
                                                                  {                                            
                                                                      //fade the screen back in
                                                                      Application.FadeIn(Color.Black, .5f);

                                                                      //deactivate the layers
                                                                      currentTransitionLayer.Deactivate();
                                                                      currentTransitionLayer.IsVisible = false;
                                                                      _enumerator.Current.Activate();
                                                                      ActivateNextButton();
                                                                      narrationInProcessing = false;
                                                                  });

                                    return;
                                }
                            }

                            // For level 1 and above, trial mode stops at the trial menu instead of
                            // advancing. The old layer is hidden one second later so it stays on
                            // screen during the transition.
                            if (Level >= 1)
                            {
                                //deactivate the layers
                                Timer.Create(1, false, tick =>
                                                           {
                                                               currentTransitionLayer.Deactivate();
                                                               currentTransitionLayer.IsVisible = false;
                                                           });
                                if (Guide.IsTrialMode)
                                {
                                    // narrationInProcessing stays true here, so further A presses
                                    // are ignored while the trial menu is up.
                                    ShowTrialMenu();
                                    return;
                                }
                                OnNextLevel();
                                return;
                            }

                            OnNextLevel();
                        }
                    }
                }
            }
        }
        public void ShowTrialMenu()
        {
            _trialLayer.Activate();
            GameApplication.BeginPause();
        }

        public void HideTrialMenu()
        {
            _trialLayer.Deactivate();
        }

        protected override void PauseSession()
        {
            GameApplication.BeginPause();
        }

        protected override void ResumeSession()
        {
            GameApplication.EndPause();
        }

        /// <summary>
        /// Load all XML with Narration from file and add the narrationLayer
        /// </summary>
        /// <param name="catalogue"></param>
        /// <param name="manager"></param>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            NarrationSong = manager.Load<Song>("Sounds/narration");
            // Content path comes from the level name; levels other than the intro load the Plus
            // slide set when the difficulty is Plus.
            _narrationSlides.AddRange(manager.Load<NarrationSlide[]>("Narration/" + GameTools.LevelNameFactory(Level) + (Level != GameConfig.INTRO_LEVEL && _difficulty == Difficulty.Plus ? "/NarrationPlus" : "/Narration")));
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        /// <summary>
        /// Add all the neccessary layer and container (TV, TV Screen), and link
        /// them to the narration session
        /// </summary>
        protected override void OnLoadingCompleted()
        {
            base.OnLoadingCompleted();

            var id = 0;
            foreach (var narrationSlide in _narrationSlides)
            {
                // Only the first slide of a gameplay level (1 to 4) is marked as first; id is not
                // incremented for other levels because the && short-circuits.
                var isFirstSlide = 1 <= Level && Level <= GameConfig.MAX_LEVEL && id++ == 0;
                var narrationLayer = new NarrationLayer(this, Level, _life, narrationSlide, isFirstSlide);

                _transitionLayers.Add(narrationLayer);

                AddLayer(narrationLayer);    
            }

            _enumerator = _transitionLayers.GetEnumerator();

            // With no slides loaded the enumerator has no current layer, and the first A press
            // goes straight to OnNextLevel.
            if (_enumerator.MoveNext())
            {
                _enumerator.Current.Activate();
            }

            MediaPlayer.Stop();
            Application.FadeIn(Color.Black, 1.0f, 1.0f);

            // The next button appears one second later, matching the one-second fade-in that
            // starts after a one-second delay.
            Timer.Create(1, false, tick =>
                                       {
                                           ActivateNextButton();
                                       });

            PlayNarrationSong();
        }

        #endregion
    }
}
