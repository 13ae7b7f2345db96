// Stand-in for the Indiefreaks Game Framework (IGF): the game base class running game states, SunBurn, input, storage and fades.
using System;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Core
{
    public abstract class Application : Game
    {
        /// <summary>
        /// Content hosts of a loading state loaded per frame.
        /// </summary>
        private const int HostsPerFrame = 2;

        public static Application Instance;

        private static GameState _gameState;
        private static Color _fadeColor;
        private static float _fadeAlpha;
        private static float _fadeTarget;
        private static float _fadeSpeed;
        private static float _fadeInSpeed;
        private static float _fadeWait;
        private static bool _fadeInPending;

        private LoadingGameState _loadingState;
        private LoadingGameState _shownLoadingState;
        private SpriteBatch _spriteBatch;
        private Texture2D _pixel;

        protected Application(string name, string contentDirectory)
        {
            Instance = this;
            Content.RootDirectory = contentDirectory;
            GraphicsDeviceManager = new GraphicsDeviceManager(this);
            SunBurnCoreSystem = new SunBurnCoreSystem();
            SunBurnSystemPreferences = new SystemPreferences();
            Input = new InputManager();
            Storage = new StorageManager(name);
        }

        /// <summary>
        /// The active game state, or the one loading behind a loading state.
        /// </summary>
        public static GameState GameState
        {
            get { return _gameState; }
        }

        public static SceneInterface SunBurn { get; private set; }

        public static GraphicsDeviceManager Graphics
        {
            get { return Instance.GraphicsDeviceManager; }
        }

        public static InputManager Input { get; private set; }

        public static StorageManager Storage { get; private set; }

        public GraphicsDeviceManager GraphicsDeviceManager { get; private set; }

        public SunBurnCoreSystem SunBurnCoreSystem { get; private set; }

        public SystemPreferences SunBurnSystemPreferences { get; private set; }

        public Color ClearDeviceColor { get; set; }

        public static void Run<T>() where T : Application, new()
        {
            using (var application = new T())
                application.Run();
        }

        /// <summary>
        /// Fades the screen to the colour over length seconds; it stays covered.
        /// </summary>
        public static void FadeOut(Color color, float length)
        {
            _fadeColor = color;
            _fadeTarget = 1f;
            _fadeSpeed = 1f / Math.Max(length, 0.001f);
            _fadeInPending = false;
        }

        public static void FadeIn(Color color, float length)
        {
            FadeIn(color, length, 0f);
        }

        /// <summary>
        /// Uncovers the screen from the colour over length seconds, after waitingTime seconds
        /// during which the screen is covered (or a fade-out in progress goes on).
        /// </summary>
        public static void FadeIn(Color color, float length, float waitingTime)
        {
            _fadeColor = color;
            if (_fadeTarget < 1f || waitingTime <= 0f)
                _fadeAlpha = 1f;
            _fadeTarget = 1f;
            _fadeInSpeed = 1f / Math.Max(length, 0.001f);
            _fadeWait = waitingTime;
            _fadeInPending = true;
        }

        public void LoadGameState(GameState gameState)
        {
            LoadGameState(gameState, null);
        }

        /// <summary>
        /// Disposes the current state; the new one initializes and its content loads a few hosts a
        /// frame while the loading state shows, until the loading state hands over (EndLoading).
        /// Without a loading state the content loads at once.
        /// </summary>
        public void LoadGameState(GameState gameState, LoadingGameState loadingGameState)
        {
            _shownLoadingState?.Dispose();
            _loadingState?.Dispose();
            _gameState?.Dispose();
            _shownLoadingState = null;
            _gameState = gameState;
            _loadingState = loadingGameState;

            // The state first: it may clear the GUI, which the loading screen is then added to.
            gameState.Initialize();
            if (loadingGameState == null)
            {
                gameState.LoadContent(int.MaxValue);
                return;
            }
            loadingGameState.Initialize();
            loadingGameState.LoadContent(int.MaxValue);
            loadingGameState.Watch(gameState);
        }

        /// <summary>
        /// Makes the loaded state the active one; the loading state is disposed with the next state change.
        /// </summary>
        internal void EndLoading(LoadingGameState loadingGameState)
        {
            if (_loadingState != loadingGameState)
                return;
            _shownLoadingState = loadingGameState;
            _loadingState = null;
        }

        protected abstract void InitializeSunBurn();

        protected override void Initialize()
        {
            base.Initialize();

            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _pixel = new Texture2D(GraphicsDevice, 1, 1);
            _pixel.SetData(new[] { Color.White });

            SunBurn = new SceneInterface();
            SunBurn.AddManager(new CameraManager(SunBurn));
            InitializeSunBurn();
        }

        protected override void Update(GameTime gameTime)
        {
            var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Timer.Update(elapsed);
            Interpolator.Update(elapsed);
            UpdateFade(elapsed);
            Input.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            SunBurn.Update(gameTime);

            if (_loadingState != null)
            {
                _loadingState.Update(gameTime);
                _gameState.LoadContent(HostsPerFrame);
            }
            else if (_gameState != null)
            {
                _gameState.Update(gameTime);
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(ClearDeviceColor);

            var shownState = _loadingState ?? _gameState;
            if (shownState != null)
                shownState.Draw(gameTime);

            SunBurn.Render(gameTime);
            SunBurn.GetManager<IGuiManager>()?.Render(gameTime);

            if (_fadeAlpha > 0f)
            {
                _spriteBatch.Begin();
                _spriteBatch.Draw(_pixel, GraphicsDevice.Viewport.Bounds, _fadeColor * _fadeAlpha);
                _spriteBatch.End();
            }

            base.Draw(gameTime);
        }

        private static void UpdateFade(float elapsed)
        {
            if (_fadeInPending && (_fadeWait -= elapsed) <= 0f)
            {
                _fadeInPending = false;
                _fadeAlpha = 1f;
                _fadeTarget = 0f;
                _fadeSpeed = _fadeInSpeed;
                return;
            }
            _fadeAlpha = _fadeTarget > _fadeAlpha
                ? Math.Min(_fadeTarget, _fadeAlpha + _fadeSpeed * elapsed)
                : Math.Max(_fadeTarget, _fadeAlpha - _fadeSpeed * elapsed);
        }
    }
}
