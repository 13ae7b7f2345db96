/*
 * Shows the screen seen while a level loads: a background, a centred tip, two spinning images and
 * a progress bar. The constructor builds one GUI screen from these elements, preloads each of them
 * and registers the screen with the GUI manager. RemoveUI takes the screen off again, so the owner
 * must call it once loading ends. Each BeginDraw clears the device, then at a fixed step rate
 * turns the spinners, sizes the bar from the loading percentage and moves through the shuffled
 * tips every seven seconds.
 */
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Indiefreaks.Xna.Rendering;
using PastRoller.Game;

namespace PastRoller.Layers
{
    public class LevelLoadingLayer : Layer
    {
        //-----------------------------------------------------------------------------

        private readonly Image _backgroundImage;
        private readonly Image _loading1Image;
        private readonly Image _loading2Image;
        /// <summary>
        /// A one-pixel texture stretched sideways, so its Scale.X is the bar's width in pixels.
        /// </summary>
        private readonly Image _progressBarImage;
        private readonly Label _customText;
        /// <summary>
        /// Holds every element of this layer; the constructor registers this instance and RemoveUI
        /// unregisters it.
        /// </summary>
        private readonly Screen _pleaseWaitScreen;

        //-----------------------------------------------------------------------------

        const float CUSTOM_TEXT_DURATION = 7.0f;
        List<string> customTexts;
        int _customTextIndex;
        /// <summary>
        /// Last valid index into customTexts; going past it wraps the cycle back to index 0.
        /// </summary>
        int _maxTextIndex;
        float customTextsElapsedTime;
        /// <summary>
        /// Animation steps per second, so BeginDraw updates the spinners, bar and tip check at most
        /// once every 1/25 = 0.04 seconds.
        /// </summary>
        float _frequencyValue = 25.0f;
        /// <summary>
        /// Seconds since the last animation step. It is reset to zero rather than reduced, so
        /// leftover time is dropped and at most one step runs per draw.
        /// </summary>
        float _tick;

        //-----------------------------------------------------------------------------

        public LevelLoadingLayer(GameState gameState, int level)
            : base(gameState)
        {
            customTexts = new List<string>();
            customTexts.Add("VEGAH ALWAYS STARTS A LEVEL WITH 2 HEARTS");
            customTexts.Add("1 SUCCESSFUL ACTION ADDS 1 QUADRANT TO THE GAUGE");
            customTexts.Add("5 SUCCESSFUL ACTIONS FILL THE GAUGE AND ADD 1 HEART");
            customTexts.Add("1 FAILED ACTION RESETS THE GAUGE AND REMOVES 1 HEART");
            customTexts.Add("THE MORE HEARTS, THE MORE DIALOGS YOU UNLOCK AT THE END OF A LEVEL");
            customTexts.Add("REPLAY LEVELS TO IMPROVE YOUR HARMONY AND SCORE");
            customTexts.Add("THERE ARE 4 TYPES OF MARKERS IN THE GAME");
            customTexts.Add("GREEN (JUMP) AND YELLOW (LEAP) MARKERS REQUIRE PRESSING \"A\" AND \"Y\"");
            customTexts.Add("BLUE (SHRINK) AND RED (SWELL) MARKERS REQUIRE HOLDING \"X\" AND \"B\"");
            customTexts.Add("TRAVEL THROUGH TIME TO LOCATE THE MAGICAL ARTIFACT");
            customTexts.Add("BE CAREFUL NOT TO DISRUPT THE FLOW OF TIME DURING YOUR JOURNEY");
            customTexts.Add("BRING BACK THE ARTIFACT AND SAVE THE OLLOPAS FROM A TERRIBLE FATE");
            customTexts.Add("OLLOPAS ARE HARMONIOUS BEINGS MADE FROM MUSIC");
            customTexts.Add("THE \"MUSIC OF THE SPHERES\" THEORY STATES THAT THE UNIVERSE IS RULED BY MUSIC");

            customTexts.Add("COMPLETE A LEVEL WITH 5 HEARTS TO DOWNLOAD ITS MUSIC FOR FREE! <3");
            customTexts.Add("CHARACTERS MET AT THE END OF LEVELS REFLECT THE SPIRIT OF THEIR TIME");
            customTexts.Add("OLLOPAS LOVE TO ROLL INTO A BALL TO ACHIEVE SEAMLESS MOVEMENTS");
            customTexts.Add("EARTH IS AN ANCIENT BIZARRE PLANET, SAY THE OLLOPAS");
            customTexts.Add("VIBRATION'S INTENSITY MIRRORS YOUR LEVEL OF HARMONY");
            customTexts.Add("BEAT THE STORY TO UNLOCK THE \"STORY+\" MODE!");
            customTexts.Add("\"STORY+\" MODE FEATURES FTL SPEED, NEW QR CODES AND A SURPRISE!");
            customTexts.Add("COMPARE YOUR RANKINGS LOCALLY IN THE LEADERBOARDS");
            customTexts.Add("LOSING ALL YOUR HEARTS IN \"STORY+\" MODE TRIGGERS A TEMPORAL PARADOX");
            // Shuffle runs before any index is read, so the order it leaves is the order the tips
            // are shown in.
            customTexts.Shuffle();

            _customTextIndex = 0;
            _maxTextIndex = customTexts.Count - 1;
            _pleaseWaitScreen = new Screen(true, false, null);

            _backgroundImage = new Image("Textures/UI/LannoRix_Loading");

            // X starts at 0 and is centred on the first BeginDraw. Y puts the text 160 pixels
            // above the bottom edge of the viewport.
            _customText = new Label("Fonts/FontBold", "")
            {
                X=0,
                Y = gameState.Application.GraphicsDevice.Viewport.Height - 160,
            };

            // Both spinners share this position and the pivot Origin (16,16) that their Rotation
            // turns around, so they sit on one centre.
            _loading1Image = new Image("Textures/UI/Loading1")
                            {
                                X = 406,
                                Y = gameState.Application.GraphicsDevice.Viewport.Height - 97,
                                Origin = new Vector2(16.0f, 16.0f),
                            };
            _loading1Image.Invalidate();

            _loading2Image = new Image("Textures/UI/Loading2")
                            {
                                X = 406,
                                Y = gameState.Application.GraphicsDevice.Viewport.Height - 97,
                                Origin = new Vector2(16.0f, 16.0f),
                            };
            _loading2Image.Invalidate();

            // The left edge sits at 42 pixels, and BeginDraw sizes the width from Viewport.Width −
            // 84, so a full bar leaves a 42-pixel margin on each side. Until the first step it is
            // a 1×20 sliver.
            _progressBarImage = new Image("Textures/UI/1pixel")
                            {
                                X = 42,
                                Y = gameState.Application.GraphicsDevice.Viewport.Height - 68,
                                Scale = new Vector2(1,20),
                            };

            // Level 1 shows a fixed line instead of a tip, but _customTextIndex stays 0, so the
            // first change moves to customTexts[1].
            if (level == 1)
            {
                _customText.Text = "IT TAKES A LONG TIME FOR AN OLLOPA TO TRAVEL TO EARTH LEVEL 1 ;)";
            }
            else
            {
                _customText.Text = customTexts[_customTextIndex];
            }

            _pleaseWaitScreen.Add(_backgroundImage);
            _pleaseWaitScreen.Add(_customText);
            _pleaseWaitScreen.Add(_loading1Image);
            _pleaseWaitScreen.Add(_loading2Image);
            _pleaseWaitScreen.Add(_progressBarImage);

            GameState.PreLoad(_backgroundImage);
            GameState.PreLoad(_customText);
            GameState.PreLoad(_loading1Image);
            GameState.PreLoad(_loading2Image);
            GameState.PreLoad(_progressBarImage);

            // The screen stays registered until RemoveUI runs; LevelLoadingGameState calls it from
            // a timer after loading completes.
            GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pleaseWaitScreen);
        }

        //-----------------------------------------------------------------------------

        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            // Runs only once: the constructor leaves X at 0 and centring makes it nonzero. For
            // example, a 1280-wide viewport and 600-pixel text give X = (1280 − 600) / 2 = 340.
            if (_customTextIndex == 0 && _customText.X == 0)
            {
                _customText.X = ((GameState.Application.GraphicsDevice.Viewport.Width - (int)_customText.Font.MeasureString(_customText.Text).X) / 2);
            }
            // Clears colour, depth and stencil every frame, to black, depth 0 and stencil 0.
            GameState.Application.GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Stencil | ClearOptions.Target, Color.Black, 0, 0);

            // Both timers add up every frame's delta. _tick gates the animation step and
            // customTextsElapsedTime gates the tip change.
            _tick += (float)gameTime.ElapsedGameTime.TotalSeconds;
            customTextsElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            float secondsPerFrame = 1.0f / _frequencyValue;
            if (_tick >= secondsPerFrame)
            {
                _tick = 0.0f;

                // At 0.04 s per step, the first spinner turns −0.24 rad per step (about −6 rad/s)
                // and the second −0.04 rad (about −1 rad/s). The % keeps each angle within (−2π,
                // 0], because the C# remainder keeps the sign of the dividend.
                _loading1Image.Rotation -= (secondsPerFrame * 6);
                _loading1Image.Rotation = (_loading1Image.Rotation % MathHelper.TwoPi);

                _loading2Image.Rotation -= secondsPerFrame;
                _loading2Image.Rotation = (_loading2Image.Rotation % MathHelper.TwoPi);

                // For example, 50% loaded on a 1280-wide viewport gives Scale.X = 0.5 × (1280 −
                // 84) = 598 pixels, with the height held at 20.
                _progressBarImage.Scale = new Vector2((Application.GameState.LoadingPercentage / 100.0f) * (GameState.Application.GraphicsDevice.Viewport.Width - 84), 20);
                _progressBarImage.Invalidate();

                // Every frame's delta is counted above, so tips change every seven real seconds.
                if (customTextsElapsedTime >= CUSTOM_TEXT_DURATION)
                {
                    // Subtracting instead of zeroing keeps the overshoot, so later tip changes do
                    // not drift.
                    customTextsElapsedTime -= CUSTOM_TEXT_DURATION;
                    _customTextIndex++;

                    // Past the last index the cycle wraps to the first tip. Both branches recentre
                    // X for the width of the new text.
                    if (_customTextIndex <= _maxTextIndex)
                    {
                        _customText.Text = customTexts[_customTextIndex];
                        _customText.X = ((GameState.Application.GraphicsDevice.Viewport.Width - (int)_customText.Font.MeasureString(_customText.Text).X) / 2);
                        _customText.Invalidate();
                    }
                    else
                    {
                        _customTextIndex = 0;
                        _customText.Text = customTexts[_customTextIndex];
                        _customText.X = ((GameState.Application.GraphicsDevice.Viewport.Width - (int)_customText.Font.MeasureString(_customText.Text).X) / 2);
                        _customText.Invalidate();
                    }
                }
            }
        }

        //-----------------------------------------------------------------------------

        public void RemoveUI()
        {
            // The layer never removes its screen by itself, so this call is what makes the loading
            // UI disappear.
            GameState.SunBurn.GetManager<IGuiManager>(true).RemoveScreen(_pleaseWaitScreen);
        }

        //-----------------------------------------------------------------------------

    }
}
