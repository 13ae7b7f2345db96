/*
 * Shows the menu background image. The constructor builds a screen holding the image and queues
 * the image for preloading. The screen is added to the GUI manager only when the game state
 * reports loading complete.
 */
using System;
using Indiefreaks.Xna;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Gui;
using SynapseGaming.LightingSystem.Rendering;
using Application = Indiefreaks.Xna.Core.Application;


namespace PastRoller.Layers
{
    public class MenuBackgroundLayer : Layer
    {
        #region Field Declarations...

        private readonly Screen _backgroundScreen;
        private readonly Image _backgroundImage;

        #endregion

        #region Property methods...

        /// <summary>
        /// Reads and writes the background screen's Alpha directly, so it works before the screen
        /// is added to the GUI.
        /// </summary>
        public float Alpha
        {
            get { return _backgroundScreen.Alpha; }
            set { _backgroundScreen.Alpha = value; }
        }

        #endregion

        public MenuBackgroundLayer(GameState gameState)
            : base(gameState)
        {
            // Add the menu background
            _backgroundScreen = new Screen(true, false);
            _backgroundImage = new Image("Textures/UI/LannoRix_Menu");
            GameState.PreLoad(_backgroundImage);
            _backgroundScreen.Add(_backgroundImage);

            base.GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            // Unsubscribes first, so the screen is added only once.
            base.GameState.LoadingCompleted -= OnGameStateLoadingCompleted;
            // Make the background visible
            Application.SunBurn.GetManager<IGuiManager>().AddScreen(_backgroundScreen);
        }
    }
}
