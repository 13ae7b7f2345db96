/*
 * Hosts the game: a static entry point runs the application, the constructor and Initialize set up
 * graphics from GameConfig and start the introduction state, LoadContent loads the shared content
 * pack, the menu song and the button sounds, and InitializeSunBurn swaps several default SunBurn
 * managers for custom ones. Each Update first reads the platform guide overlay to set or clear a
 * static pause flag, then stores the current GameTime in a static field for other code. It then
 * runs the base update, dropping InvalidOperationException silently and logging other exceptions
 * by message. Button helpers pair a sound with a rumble on both motors.
 */
namespace PastRoller
{
    using System;

    using Indiefreaks.Xna.Core;
    using Indiefreaks.Xna.Rendering;
    using Indiefreaks.Xna.Rendering.Particles;
    using Indiefreaks.Xna.Sessions.Live;
    using Indiefreaks.Xna.Storage;

    using SynapseGaming.LightingSystem.Core;
    using SynapseGaming.LightingSystem.Rendering;

    using PastRoller.Managers;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Media;
    using Indiefreaks.Xna.Input;
    using Indiefreaks.Xna.Rendering.Gui;
    using Microsoft.Xna.Framework.GamerServices;
    using Indiefreaks.Xna.Utils;
    using Microsoft.Xna.Framework.Graphics;

    public class GameApplication : Indiefreaks.Xna.Core.Application
    {
        public static class Program
        {
            [STAThread]
            public static void Main()
            {
                Run<GameApplication>();
            }
        }

        /// <summary>
        /// Static and shared by all code that reads IsPaused; only BeginPause and EndPause change
        /// it.
        /// </summary>
        private static bool isPaused = false;
        /// <summary>
        /// True only when the pause was started by the guide overlay, so Update resumes just those
        /// pauses and leaves other pauses alone.
        /// </summary>
        private static bool isPausedForGuide = false;
        
        public static bool IsPaused { get { return isPaused; } }
        public static bool IsPausedForGuide { get { return isPausedForGuide; } }

        /// <summary>
        /// Set to a fresh GameTime in the constructor so the GameTime property is not null before
        /// the first Update, then replaced every frame.
        /// </summary>
        private static GameTime gameTime;

        public Song MainMenuSong { get; set; }

        public SoundEffect BackButtonEffectSound { get; private set; }
        public SoundEffect FocusButtonEffectSound { get; private set; }
        public SoundEffect ClickButtonEffectSound { get; private set; }
        public SoundEffect DownEffectSound { get; private set; }
        public SoundEffect UpEffectSound { get; private set; }

        /// <summary>
        /// Gest or sets the player input data
        /// </summary>
        public static PlayerInput PlayerInput { get; set; }

        /// <summary>
        /// Gets the game time
        /// </summary>
        public static GameTime GameTime { get { return gameTime; } }

        /// <summary>
        /// Currently Saved Game for this game instance.
        /// </summary>
        public SaveGame SaveGame { get; set; }

        public void PlayMainThemeSong()
        {
            // Returns early when the menu song is already the active song, so entering the menu
            // again does not restart or re-fade it.
            if (MediaPlayer.Queue.ActiveSong == MainMenuSong)
                return;

            // Set before playback starts so the menu track loops.
            MediaPlayer.IsRepeating = true;

            // The first interpolation drives the volume from 1 down to 0, and only its completion
            // callback starts the menu song. The new track therefore begins silent, and the second
            // interpolation raises the volume back from 0 to 1.
            Interpolator.Create(1f, 0, 1f, fadeout =>
                                               {
                                                   MediaPlayer.Volume = fadeout.Value;
                                               }, fadeoutCompleted =>
                                                      {
                                                          MediaPlayer.Play(MainMenuSong);
                                                          Interpolator.Create(0f, 1f, 1f, fadein =>
                                                                                              {
                                                                                                  MediaPlayer.Volume = fadein.Value;
                                                                                              });
                                                      });
        }

        public GameApplication()
                : base("LannoRix", "Content")
        {
            this.SunBurnCoreSystem.ManuallyLoadPlugin<sgMotionPlugin.sgMotionPlugin>();
            // Guide.IsVisible, which Update reads every frame, needs the gamer services component
            // to be registered.
            this.Components.Add(new GamerServicesComponent(this));
            SaveGame = new SaveGame();
            this.ClearDeviceColor = Color.Black;
            gameTime = new GameTime();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // With a variable time step, Update runs once per frame with the real elapsed time
            // rather than at a fixed rate.
            this.IsFixedTimeStep = false;
            this.GraphicsDeviceManager.IsFullScreen = GameConfig.FullScreen;
            this.GraphicsDeviceManager.PreferredBackBufferWidth = GameConfig.ScreenWidth;
            this.GraphicsDeviceManager.PreferredBackBufferHeight = GameConfig.ScreenHeight;
            this.GraphicsDeviceManager.PreferMultiSampling = GameConfig.MultiSampling;
            // The preferred back-buffer settings only take effect on the device once ApplyChanges
            // runs. Window resizing and the first game state are set up after that.
            this.GraphicsDeviceManager.ApplyChanges();
            this.Window.AllowUserResizing = GameConfig.AllowUserResizing;
            // The introduction state is loaded last, after the graphics settings have been
            // applied.
            this.LoadGameState(new IntroductionGameState(this));
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            // We preload the Shared Content Pack here
            this.Content.Load<ContentRepository>(@"Content-Shared");

            // PlayMainThemeSong compares the active song with this same instance, so the property
            // must hold the loaded Song.
            MainMenuSong = this.Content.Load<Song>(@"Sounds/menu");

            BackButtonEffectSound = this.Content.Load<SoundEffect>(@"Sounds/back");
            ClickButtonEffectSound = this.Content.Load<SoundEffect>(@"Sounds/next");
            FocusButtonEffectSound = this.Content.Load<SoundEffect>(@"Sounds/select");
            DownEffectSound = this.Content.Load<SoundEffect>(@"Sounds/down");
            UpEffectSound = this.Content.Load<SoundEffect>(@"Sounds/up");
        }

        /// <summary>
        /// UnloadContent will be called once per game.
        /// </summary>
        protected override void UnloadContent()
        {
            base.UnloadContent();

            // Unloading the content manager also releases the shared pack, the song and the sound
            // effects, so the sound helpers must not run after this.
            this.Content.Unload();
        }

        protected override void InitializeSunBurn()
        {
            // Create some default SunBurn managers
            SunBurn.CreateDefaultManagers(RenderingSystemType.Forward, true);

            // remove the default SunBurn audio manager
            SunBurn.RemoveManager(SunBurn.AudioManager);

            // remove the default SunBurn avatar manager
            SunBurn.RemoveManager(SunBurn.AvatarManager);

            // remove the default SunBurn object manager
            SunBurn.RemoveManager(SunBurn.ObjectManager);

            // add custom object manager
            SunBurn.AddManager(new CustomObjectManager2(SunBurn));
            // add a live session manager
            SunBurn.AddManager(new LiveSessionManager(this));

            SunBurn.AddManager(new GuiManager(SunBurn));

            SunBurn.AddManager(new MarkerManager(SunBurn));
            SunBurn.AddManager(new FPCollisionManager(SunBurn));
            SunBurn.AddManager(new TimeEventManager(SunBurn));

            // this is the most basic way of adding a particle system manager
            var psManager = new ParticleSystemManager(SunBurn);
            SunBurn.AddManager(psManager);

            // Global quality choices: medium effects, low lighting, shadows and post-processing,
            // shadow quality 1, and anisotropic sampling capped at 4.
            SunBurnSystemPreferences.EffectDetail = DetailPreference.Medium;
            SunBurnSystemPreferences.LightingDetail = DetailPreference.Low;
            SunBurnSystemPreferences.MaxAnisotropy = 4;
            SunBurnSystemPreferences.PostProcessingDetail = DetailPreference.Low;
            SunBurnSystemPreferences.ShadowDetail = DetailPreference.Low;
            SunBurnSystemPreferences.ShadowQuality = 1;
            SunBurnSystemPreferences.TextureSampling = SamplingPreference.Anisotropic;
        }

        protected override void Update(GameTime gameTime)
        {
            #region Guide display decision
            // Trace: if the guide opens while the game is running, isPausedForGuide becomes true
            // and the game pauses. When the guide closes, EndPause resumes the game. If the game
            // was already paused by other code, the guide leaves the flag false, so closing the
            // guide does not resume.
            if (!isPaused && Guide.IsVisible)
            {
                isPausedForGuide = Guide.IsVisible;
                BeginPause();
            }
            else if (isPaused && isPausedForGuide && !Guide.IsVisible)
            {
                EndPause();
            }
            #endregion
            // Stored before base.Update so components that read GameApplication.GameTime during
            // this update see the current frame's time.
            GameApplication.gameTime = gameTime;

            // A thrown exception skips the rest of this frame's update, but the game keeps running
            // into the next frame.
            try
            {
                base.Update(gameTime);
            }
            catch (InvalidOperationException)
            {
                // sometimes happens when not ready
            }
            catch (Exception e)
            {
                DebugHelper.Log(e.Message);
            }
        }

        /// <summary>
        /// Do not use playerinput pause at all, since game time seems to save us there too.
        /// </summary>
        public static void BeginPause()
        {
            // Repeated calls have no effect. Only the flag changes; player input is not paused.
            if (!isPaused)
            {
                isPaused = true;
            }
        }

        public static void EndPause()
        {
            if (isPaused)
            {
                // A full collection runs on resume. Clearing isPausedForGuide means a later guide
                // opening is treated as a fresh pause.
                GC.Collect();
                isPausedForGuide = false;
                isPaused = false;
            }
        }

        public void ClearManagers()
        {
            // Unloads SunBurn, clears it, and then forces a collection so the released memory is
            // reclaimed at once.
            SunBurn.Unload();
            SunBurn.Clear();
            GC.Collect();
        }

        public void SoundAndVibrationOnButtonClick()
        {
            // Relies on LoadContent having assigned the effect properties; before that they are
            // null.
            ClickButtonEffectSound.Play();
            Vibrate();
        }

        public void SoundAndVibrationOnButtonFocus()
        {
            FocusButtonEffectSound.Play();
            Vibrate();
        }

        public void SoundAndVibrationOnBackButtonClick()
        {
            BackButtonEffectSound.Play();
            Vibrate();
        }

        void Vibrate()
        {
            // Vibration is skipped until some code assigns PlayerInput. Both motors get the same
            // frequency and duration from HUDConfig.
            if (PlayerInput != null)
            {
                PlayerInput.AddVibration(new Vibration(Vibration.Motor.Left, HUDConfig.buttonVibrationFrequency, HUDConfig.buttonVibrationDuration));
                PlayerInput.AddVibration(new Vibration(Vibration.Motor.Right, HUDConfig.buttonVibrationFrequency, HUDConfig.buttonVibrationDuration));
            }
        }

        public void LoadBackup()
        {
            // Loads only when the file exists on the shared device. Otherwise SaveGame keeps the
            // object created in the constructor.
            if ((Application.Storage.SharedDevice).FileExists("SaveGame", "SaveGame.sav"))
            {
                this.SaveGame.Load();
            }
        }

        protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);

            // Music is stopped after the base exit handling, only if it is currently playing.
            if (MediaPlayer.State == MediaState.Playing)
                MediaPlayer.Stop();
        }
    }
}
