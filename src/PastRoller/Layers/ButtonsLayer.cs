/*
 * Shows up to four controller-button prompts, each an image with a caption, in the lower right of
 * the viewport. The constructor builds all eight controls hidden, preloads them through the game
 * state and adds them to a private GUI screen. That screen is handed to the GUI manager only once
 * the game state reports loading complete. Activate turns the layer on and shows only the image
 * and caption pairs whose flags are set, and the overload also shifts them horizontally.
 * Deactivate hides everything.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;

namespace PastRoller.Layers
{
    public class ButtonsLayer : Layer
    {
        /// <summary>
        /// Each value is a separate bit, so callers can combine them (A | B is 0x3) and Activate
        /// tests each one by masking.
        /// </summary>
        [Flags]
        public enum ScreenButton
        {
            None = 0x0,
            A = 0x1,
            B = 0x2,
            X = 0x4,
            Y = 0x8
        }

        #region Fields

        private readonly Screen buttonsScreen;
        
        private readonly Image buttonA;
        private readonly Label textA;
        private readonly Image buttonB;
        private readonly Label textB;
        private readonly Image buttonX;
        private readonly Label textX;
        private readonly Image buttonY;
        private readonly Label textY;

        #endregion

        #region Constructors

        public ButtonsLayer(GameState gameState)
            : base(gameState)
        {
            // Add a screen, it is used by all the control class as a source for unicity
            buttonsScreen = new Screen(true, false, null);

            // The viewport size is read once here, so later size changes only reach X positions,
            // and only through the Activate overload with offsets.
            var displayWidth = Application.Graphics.GraphicsDevice.Viewport.Width;
            var displayHeight = Application.Graphics.GraphicsDevice.Viewport.Height;

            // A sits 180 px left of the right edge, while Y, X and B all share the 360 px slot and
            // overlap unless offsets separate them. With a 1280x720 viewport, A is at (1100, 660)
            // and the others are at (920, 660).
            buttonA = new Image("Textures/Buttons/xboxControllerButtonA")
            {
                IsVisible = false,
                X = displayWidth - 180,
                Y = displayHeight - 20 - 40
            };
            
            buttonY = new Image("Textures/Buttons/xboxControllerButtonY")
            {
                IsVisible = false,
                X = displayWidth - 360,
                Y = displayHeight - 20 - 40
            };

            buttonX = new Image("Textures/Buttons/xboxControllerButtonX")
            {
                IsVisible = false,
                X = displayWidth - 360,
                Y = displayHeight - 20 - 40
            };

            buttonB = new Image("Textures/Buttons/xboxControllerButtonB")
            {
                IsVisible = false,
                X = displayWidth - 360,
                Y = displayHeight - 20 - 40
            };

            // Each caption is placed 40 px right of its image and 3 px lower. The "Press" text is
            // replaced by whatever Activate passes in.
            textA = new Label(GameConfig.DefaultFont, "Press")
            {
                IsVisible = false,
                X = displayWidth - 140,
                Y = displayHeight - 20 - 40 + 3
            };

            textY = new Label(GameConfig.DefaultFont, "Press")
            {
                IsVisible = false,
                X = displayWidth - 320,
                Y = displayHeight - 20 - 40 + 3
            };

            textX = new Label(GameConfig.DefaultFont, "Press")
            {
                IsVisible = false,
                X = displayWidth - 320,
                Y = displayHeight - 20 - 40 + 3
            };

            textB = new Label(GameConfig.DefaultFont, "Press")
            {
                IsVisible = false,
                X = displayWidth - 320,
                Y = displayHeight - 20 - 40 + 3
            };


            // Preloading lets the textures and fonts load together with the rest of the game
            // state's content.
            GameState.PreLoad(buttonA);
            GameState.PreLoad(buttonB);
            GameState.PreLoad(buttonX);
            GameState.PreLoad(buttonY);
            gameState.PreLoad(textA);
            gameState.PreLoad(textB);
            gameState.PreLoad(textX);
            gameState.PreLoad(textY);

            buttonsScreen.Add(buttonA);
            buttonsScreen.Add(buttonB);
            buttonsScreen.Add(buttonX);
            buttonsScreen.Add(buttonY);
            buttonsScreen.Add(textA);
            buttonsScreen.Add(textB);
            buttonsScreen.Add(textX);
            buttonsScreen.Add(textY);

            // The screen is only registered with the GUI manager once the state's content has
            // finished loading.
            GameState.LoadingCompleted += OnLoadingComplete;
        }

        #endregion
        
        #region Private methods

        /// <summary>
        /// texts must hold at least four entries in the order A, B, X, Y, or indexing throws.
        /// Captions are assigned even for hidden buttons. This overload leaves X positions as they
        /// are, so offsets from an earlier call to the other overload stay in effect.
        /// </summary>
        public void Activate(ScreenButton buttons, string[] texts)
        {
            IsVisible = true;

            buttonA.IsVisible = (buttons & ScreenButton.A) == ScreenButton.A;
            buttonB.IsVisible = (buttons & ScreenButton.B) == ScreenButton.B;
            buttonX.IsVisible = (buttons & ScreenButton.X) == ScreenButton.X;
            buttonY.IsVisible = (buttons & ScreenButton.Y) == ScreenButton.Y;

            textA.IsVisible = (buttons & ScreenButton.A) == ScreenButton.A;
            textA.Text = texts[0];
            textB.IsVisible = (buttons & ScreenButton.B) == ScreenButton.B;
            textB.Text = texts[1];
            textX.IsVisible = (buttons & ScreenButton.X) == ScreenButton.X;
            textX.Text = texts[2];
            textY.IsVisible = (buttons & ScreenButton.Y) == ScreenButton.Y;
            textY.Text = texts[3];
        }

        /// <summary>
        /// Positions are rebuilt from the same base values the constructor uses, so offsets are
        /// relative to the defaults and do not pile up over repeated calls. For example, offsets[1]
        /// = 100 on a 1280 px viewport puts B at 1020 and its caption at 1060. offsets needs four
        /// entries.
        /// </summary>
        public void Activate(ScreenButton buttons, string[] texts, int[] offsets)
        {
            Activate(buttons, texts);

            var displayWidth = Application.Graphics.GraphicsDevice.Viewport.Width;

            buttonA.X = displayWidth - 180 + offsets[0];
            buttonB.X = displayWidth - 360 + offsets[1];
            buttonX.X = displayWidth - 360 + offsets[2];
            buttonY.X = displayWidth - 360 + offsets[3];

            textA.X = displayWidth - 140 + offsets[0];
            textB.X = displayWidth - 320 + offsets[1];
            textX.X = displayWidth - 320 + offsets[2];
            textY.X = displayWidth - 320 + offsets[3];
        }

        /// <summary>
        /// Only visibility is reset; the captions and positions are kept for the next Activate.
        /// </summary>
        public void Deactivate()
        {
            buttonA.IsVisible = false;
            buttonB.IsVisible = false;
            buttonX.IsVisible = false;
            buttonY.IsVisible = false;

            textA.IsVisible = false;
            textB.IsVisible = false;
            textX.IsVisible = false;
            textY.IsVisible = false;

            IsVisible = false;
        }

        /// <summary>
        /// Unsubscribing first means the screen is added to the GUI manager only once, even if
        /// loading completes again.
        /// </summary>
        private void OnLoadingComplete(object sender, EventArgs e)
        {
            GameState.LoadingCompleted -= OnLoadingComplete;

            GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(buttonsScreen);
        }
        #endregion
    }
}
