/*
 * Runs the start-up splash sequence: the IxreRelLayer shows first, then the SunBurn splash layer,
 * then the game moves to the main menu by way of a level-loading state. Initialize builds both
 * layers, with the second one hidden, and starts the main theme. Update polls completion flags
 * each frame to swap the layers and, once both have finished, requests the next state. Dispose
 * unloads the first layer's content and drops both references.
 */
using PastRoller.Layers;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller
{
    /// <summary>
    /// Introduction game state showing the studio splash layer followed by
    /// the SunBurn splash screen.
    /// </summary>
    public class IntroductionGameState : GameState
    {
        private IxreRelLayer _ixreRelLayer;
        private SunBurnSplashScreen _sunburnSplashScreen;

        private bool disposed;

        public IntroductionGameState(Application application)
            : base("Introduction", application)
        { }
 
        protected override void Dispose(bool disposing)
        {
            // The flag lets repeated Dispose calls pass through harmlessly, and layer cleanup runs
            // only when disposing is true.
            if (!disposed)
            {
                if (disposing)
                {
                    _ixreRelLayer.UnloadContent(this);
                    _ixreRelLayer = null;
                    _sunburnSplashScreen = null;
                }
                disposed = true;
            }

            base.Dispose(disposing);
        }

        public override void Initialize()
        {
            _ixreRelLayer = new IxreRelLayer(this);
            AddLayer(_ixreRelLayer);

            _sunburnSplashScreen = new SunBurnSplashScreen(this, true);
            _sunburnSplashScreen.IsVisible = false;
            AddLayer(_sunburnSplashScreen);

            ((GameApplication)Application).PlayMainThemeSong();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The swap happens once, because after the first layer is hidden the IsVisible check
            // stops the splash screen from being shown again on later frames.
            if (_ixreRelLayer.DisplayComplete)
            {
                if(_ixreRelLayer.IsVisible)
                {
                    _ixreRelLayer.IsVisible = false;
                    _sunburnSplashScreen.IsVisible = true;
                }
                // Completion is read from the static SplashScreen.DisplayComplete rather than from
                // _sunburnSplashScreen, and it is only checked once the first layer has finished.
                if (SplashScreen.DisplayComplete)
                {
                    // NONE_LEVEL is passed as the level for the loading state.
                    Application.LoadGameState(new MainMenuGameState(Application, false, false),new LevelLoadingGameState(Application, GameConfig.NONE_LEVEL));
                }
            }
        }
    }
}
