/*
 * Draws the in-game overlay for a level in several modes: the running HUD (total score, hearts,
 * success gauge, hit feedback), a level-title image, a narration splash with counts, and an
 * end-of-level scoring breakdown. Each Activate* mode method first calls HideAll, so only one mode
 * shows at a time. The new-record label and the controller-locked badge are different: they appear
 * on top of the current mode and are cleared only on the next HideAll. Player data comes from the
 * current PlayGameState. UpdateMenu is meant to run every frame. It compares the player's points,
 * lives and gauge with what is on screen and redraws only what has changed. It also times out the
 * transient live-points label.
 */
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using PastRoller.Logic;
using PastRoller.Managers;
using PastRoller.SceneEntities;

namespace PastRoller.UI
{
    public class HUDMenu : Screen, IContentHost
    {
        #region Fields

        private readonly Image _scoreBackground;
        private readonly Label _pointsLabel;
        private readonly Label _livePointsLabel; 
        private readonly Label _newRecordLabel;
        /// <summary>
        /// Seconds since the live-points label was last shown; reset by ActivateLivePoints and
        /// advanced only while the label is visible.
        /// </summary>
        private float _livePointsElapsedTime;
        private readonly AnimatedImage[] _livesImages;
        private readonly Image[] _livesEmptyImages;
        /// <summary>
        /// Last lives value drawn as hearts; compared in UpdateMenu so the hearts are not rebuilt
        /// on every frame.
        /// </summary>
        private int currentLives;
        
        private readonly AnimatedImage _gauge;
        /// <summary>
        /// Last consecutive-success count drawn on the gauge; starts at 0 and is compared in
        /// UpdateMenu the same way as currentLives.
        /// </summary>
        private int currentGauge;
        
        /// <summary>
        /// One feedback animation per judged marker state (Miss, Early, Late, Perfect); a state
        /// without an entry would make the indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Marker.MarkerState, AnimatedImage> _feedImages;
        
        private readonly Image _levelTitle;
        private readonly Image _narrationStartImage;
        private readonly Label _scoreCountLabel;
        private readonly Label _narrationCountLabel;
        private readonly Label _zeroLivesLabel;
        private readonly Image _controllerLocked;
        
        private readonly Image _scoringBackgroundImage;
        private readonly Label _missResultLabel,_earlyResultLabel,_lateResultLabel,_perfectResultLabel,_percentageResultLabel;

        private static readonly Color LabelNormalColor = Color.White;
        private static readonly Color LabelBlinkColor = Color.Aquamarine;

        #endregion
        #region Public API

        #region Properties
        /// <summary>
        /// Write-only and replaces the label text outright; UpdateMenu later parses this text back
        /// as an int, so it must stay a plain integer string.
        /// </summary>
        public int Points { set { _pointsLabel.Text = value.ToString(); } }
        /// <summary>
        /// These three flags report which overlay mode is currently visible, so callers can poll
        /// them.
        /// </summary>
        public bool LevelTitleActivated { get { return _levelTitle.IsVisible; } }
        public bool ScoringActivated { get { return _scoringBackgroundImage.IsVisible; } }
        public bool NarrationActivated { get { return _narrationStartImage.IsVisible; } }

        #endregion

        #region Creation

        public HUDMenu()
            : base(true)
        {
            // Viewport size is read once at construction, so later resolution changes do not move
            // the right-anchored elements.
            var screenWidth = Application.Graphics.GraphicsDevice.Viewport.Width;
            var screenHeight = Application.Graphics.GraphicsDevice.Viewport.Height;

            _livePointsElapsedTime = 0;

            /*
             * SCORING
             */

            _scoringBackgroundImage = new Image("Textures/UI/LannoRix_Score") { IsVisible = false };
            Add(_scoringBackgroundImage);

            _newRecordLabel = new Label(GameConfig.DefaultFont, "NEW RECORD") { IsVisible = false, X = HUDConfig.newRecordX, Y = HUDConfig.newRecordY };
            Add(_newRecordLabel);

            _missResultLabel = new Label(GameConfig.DefaultFont, "") { IsVisible = false, X = HUDConfig.missResultX, Y = HUDConfig.missResultY };
            Add(_missResultLabel);

            _earlyResultLabel = new Label(GameConfig.DefaultFont, "") { IsVisible = false, X = HUDConfig.earlyResultX, Y = HUDConfig.earlyResultY };
            Add(_earlyResultLabel);

            _lateResultLabel = new Label(GameConfig.DefaultFont, "") { IsVisible = false, X = HUDConfig.lateResultX, Y = HUDConfig.lateResultY };
            Add(_lateResultLabel);

            _perfectResultLabel = new Label(GameConfig.DefaultFont, "") { IsVisible = false, X = HUDConfig.perfectResultX, Y = HUDConfig.perfectResultY };
            Add(_perfectResultLabel);

            _percentageResultLabel = new Label(GameConfig.DefaultFont, "") { IsVisible = false, X = HUDConfig.synchronicityResultX, Y = HUDConfig.synchronicityResultY };
            Add(_percentageResultLabel);
            /*
             * GAME HUD
             */

            _scoreBackground = new Image("Textures/UI/ScoreBG")
            {
                IsVisible = false,
                X = HUDConfig.scoreBgX,
                Y = HUDConfig.scoreBgY
            };
            Add(_scoreBackground);

            _pointsLabel = new Label(GameConfig.DefaultFont, "0") { X = HUDConfig.scoreTotalX, Y = HUDConfig.scoreTotalY, IsVisible = false };
            Add(_pointsLabel);

            // X is computed from screenWidth plus a config offset, which anchors the label to the
            // right edge; hearts, gauge and feed images use the same pattern.
            _livePointsLabel = new Label(GameConfig.DefaultFont, "") {X = (screenWidth + HUDConfig.scoreCurrentX), Y = HUDConfig.scoreCurrentY, IsVisible = false};
            Add(_livePointsLabel);
            
            _livesImages = new AnimatedImage[GameConfig.MAX_LIFE];
            _livesEmptyImages = new Image[GameConfig.MAX_LIFE];

            for(int i =0; i<GameConfig.MAX_LIFE;++i)
            {
                // Heart i sits i * hearthSpacing further left, so heart 0 is the rightmost and the
                // row grows leftward. Each slot stacks a full animated heart over an empty heart
                // at the same spot, and ShowLifes shows exactly one of the two.
                _livesImages[i] = new AnimatedImage("Textures/UI/heartfull_anime", AnimatedImage.Orientation.horizontal, 5, 10, true)
                {
                    IsVisible = false,
                    X = (i*-1) * HUDConfig.hearthSpacing + (screenWidth + HUDConfig.hearthX),
                    Y = HUDConfig.hearthY,
                    Scale = new Vector2(HUDConfig.hearthScale,HUDConfig.hearthScale)
                };
                Add(_livesImages[i]);
                _livesEmptyImages[i] = new Image("Textures/UI/heartempty")
                {
                    IsVisible = false,
                    X = (i * -1) * HUDConfig.hearthSpacing + (screenWidth + HUDConfig.hearthX),
                    Y = HUDConfig.hearthY,
                    Scale = new Vector2(HUDConfig.hearthScale, HUDConfig.hearthScale)
                };
                Add(_livesEmptyImages[i]);
            }
            // This starts at the default starting lives. UpdateMenu redraws the
            // hearts whenever Lives differs from this value.
            currentLives = GameConfig.DEFAULT_LIFE;

            // The gauge is not played; ShowGauge jumps it to the frame whose index equals the
            // consecutive-success count.
            _gauge = new AnimatedImage("Textures/UI/gauge", AnimatedImage.Orientation.horizontal, 6, 6, false)
                              {
                IsVisible = false,
                X = (screenWidth + HUDConfig.harmonyX),
                Y = HUDConfig.harmonyY
            };
            Add(_gauge);
            currentGauge = 0;
            
            // All four feed images share one position, so only the one made visible by
            // ActivateFeed is seen.
            _feedImages = new Dictionary<Marker.MarkerState, AnimatedImage>();

            _feedImages.Add(Marker.MarkerState.Miss, new AnimatedImage("Textures/UI/LannoRix_Feed_Miss", AnimatedImage.Orientation.vertical, 5, 10, false) { IsVisible = false, X = screenWidth + HUDConfig.scoreMessageX, Y = HUDConfig.scoreMessageY });
            Add(_feedImages[Marker.MarkerState.Miss]);
            _feedImages.Add(Marker.MarkerState.Early, new AnimatedImage("Textures/UI/LannoRix_Feed_Early", AnimatedImage.Orientation.vertical, 5, 10, false) { IsVisible = false, X = screenWidth + HUDConfig.scoreMessageX, Y = HUDConfig.scoreMessageY }); 
            Add(_feedImages[Marker.MarkerState.Early]);
            _feedImages.Add(Marker.MarkerState.Late, new AnimatedImage("Textures/UI/LannoRix_Feed_Late", AnimatedImage.Orientation.vertical, 5, 10, false) { IsVisible = false, X = screenWidth + HUDConfig.scoreMessageX, Y = HUDConfig.scoreMessageY });
            Add(_feedImages[Marker.MarkerState.Late]);
            _feedImages.Add(Marker.MarkerState.Perfect, new AnimatedImage("Textures/UI/LannoRix_Feed_Perfect", AnimatedImage.Orientation.vertical, 5, 10, false) { IsVisible = false, X = screenWidth + HUDConfig.scoreMessageX, Y = HUDConfig.scoreMessageY });
            Add(_feedImages[Marker.MarkerState.Perfect]);

            /*
             * OVERLAYS 
             */
            var level = ((PlayGameState)Application.GameState).Level;
            {
                _levelTitle = new Image("Textures/UI/LannoRix_Level" + level + "Name") { IsVisible = false };
                Add(_levelTitle);
                _narrationStartImage = new Image("Textures/UI/LannoRix_Level" + level + "Splash") { IsVisible = false };
                Add(_narrationStartImage);

                // These two count labels use fixed pixel positions rather than HUDConfig values,
                // unlike the other labels.
                _scoreCountLabel = new Label(GameConfig.DefaultFont, "0") { X = 529, Y = 390, IsVisible = false };
                Add(_scoreCountLabel);
                _narrationCountLabel = new Label(GameConfig.DefaultFont, "0") { X = 628, Y = 390, IsVisible = false };
                Add(_narrationCountLabel);

                _zeroLivesLabel = new Label(GameConfig.DefaultFont, "0") { X = HUDConfig.needOneHeartX, Y = HUDConfig.needOneHeartY, IsVisible = false };
                _zeroLivesLabel.Text = "YOU NEED AT LEAST 1 HEART TO TRAVEL TO THE NEXT ERA";
                Add(_zeroLivesLabel);
            }
            
            // Placed 150 pixels in from the right and bottom edges of the viewport captured above.
            _controllerLocked = new Image("Textures/UI/ControllerLocked") { IsVisible = false, X = screenWidth - 150, Y = screenHeight - 150 };
            Add(_controllerLocked);
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Hides every element, including the overlay badges, and stops any running feed animation;
        /// every mode switch starts from this clean state.
        /// </summary>
        public void HideAll()
        {
            _scoringBackgroundImage.IsVisible = false;

            _scoreBackground.IsVisible = false;
            _pointsLabel.IsVisible = false;
            _livePointsLabel.IsVisible = false;
            _newRecordLabel.IsVisible = false;
            _missResultLabel.IsVisible = false;
            _earlyResultLabel.IsVisible = false;
            _lateResultLabel.IsVisible = false;
            _perfectResultLabel.IsVisible = false;
            _percentageResultLabel.IsVisible = false;


            for (int i = 0; i < GameConfig.MAX_LIFE; ++i)
            {
                _livesImages[i].IsVisible = false;
                _livesEmptyImages[i].IsVisible = false;
            }
            _gauge.IsVisible = false;
            HideFeeds();

            _levelTitle.IsVisible = false;
            _narrationStartImage.IsVisible = false;
            _scoreCountLabel.IsVisible = false;
            _narrationCountLabel.IsVisible = false;
            _zeroLivesLabel.IsVisible = false;

            _controllerLocked.IsVisible = false;
        }

        /// <summary>
        /// Each feed is stopped as well as hidden, so a replaced feed does not keep animating out
        /// of sight.
        /// </summary>
        private void HideFeeds()
        {
            _feedImages[Marker.MarkerState.Miss].Stop();
            _feedImages[Marker.MarkerState.Miss].IsVisible = false;
            _feedImages[Marker.MarkerState.Early].Stop();
            _feedImages[Marker.MarkerState.Early].IsVisible = false;
            _feedImages[Marker.MarkerState.Late].Stop();
            _feedImages[Marker.MarkerState.Late].IsVisible = false;
            _feedImages[Marker.MarkerState.Perfect].Stop();
            _feedImages[Marker.MarkerState.Perfect].IsVisible = false;
        }

        /// <summary>
        /// Reads the live lives count from the player and delegates; the player must be non-null
        /// here.
        /// </summary>
        private void ShowLifes(bool value)
        {
            int life = ((PlayGameState) Application.GameState).Player.Lives;
            ShowLifes(value, life);
        }
        /// <summary>
        /// Full hearts fill slots below life and empty hearts fill the rest. With five slots and
        /// life = 3, slots 0 to 2 show full and 3 to 4 show empty. A life above the slot count
        /// shows all full; passing value = false hides both kinds.
        /// </summary>
        private void ShowLifes(bool value, int life)
        {
            for (int i = 0; i < GameConfig.MAX_LIFE; ++i)
            {
                _livesImages[i].IsVisible = value && i < life;
                _livesEmptyImages[i].IsVisible = value && i >= life;
            }
        }

        private void ShowGauge(bool value)
        {
            int consecutiveSuccess = ((PlayGameState) Application.GameState).Player.ConsecutiveSuccess; 
            ShowGauge(value, consecutiveSuccess);
        }
        
        /// <summary>
        /// GoToAndStop is called even when hiding, so the frame always tracks the given count.
        /// </summary>
        private void ShowGauge(bool value, int consecutiveSuccess)
        {
            _gauge.IsVisible = value;
            _gauge.GoToAndStop(consecutiveSuccess);
        }
        /// <summary>
        /// Restores the HUD-position score label; ActivateScoring moves the same label to
        /// end-of-level coordinates, so this reset is needed when going back.
        /// </summary>
        public void ActivateHUD()
        {
            HideAll();

            _scoreBackground.IsVisible = true;

            _pointsLabel.IsVisible = true;
            ShowLifes(true);
            ShowGauge(true);

            _pointsLabel.X = HUDConfig.scoreTotalX;
            _pointsLabel.Y = HUDConfig.scoreTotalY;
        }

        public void ActivateLevelTitle()
        {
            HideAll();
            if (! _levelTitle.IsVisible)
                _levelTitle.IsVisible = true;
        }
        /// <summary>
        /// Both count labels receive the same life value. The zero-lives warning shows only when
        /// life is 0.
        /// </summary>
        public void ActivateNarrationStartImage(int life)
        {
            HideAll();
            if (! _narrationStartImage.IsVisible)
            {
                _narrationStartImage.IsVisible = true;
                _scoreCountLabel.Text = life.ToString();
                _narrationCountLabel.Text = life.ToString();
                _scoreCountLabel.IsVisible = true;
                _narrationCountLabel.IsVisible = true;
                _zeroLivesLabel.IsVisible = life == 0;
            }
        }

        /// <summary>
        /// Switches to the scoring mode and fills the breakdown labels from the current markers.
        /// End markers are skipped and do not count toward the total.
        /// </summary>
        public void ActivateScoring()
        {
            HideAll();
            _scoringBackgroundImage.IsVisible = true;
            _pointsLabel.IsVisible = true;

            _pointsLabel.X = HUDConfig.endLevelScoreTotalX;
            _pointsLabel.Y = HUDConfig.endLevelScoreTotalY;

            IList<Marker> markers = Application.SunBurn.GetManager<MarkerManager>(true).GetMarkers();

            // Totals are floats so the divisions below are fractional rather than integer
            // division.
            float missTotal = 0, earlyTotal = 0, lateTotal = 0, perfectTotal = 0, totalMarkers = 0, totalSuccessMarkers = 0;
            foreach (Marker marker in markers)
            {
                if ( ! (marker is EndMarker))
                {
                    switch (marker.State)
                    {
                        case Marker.MarkerState.Miss:
                            missTotal++;
                            break;
                        case Marker.MarkerState.Early:
                            earlyTotal++;
                            // Early and Late count as half a success and Perfect as a full one;
                            // Miss adds nothing to the success score.
                            totalSuccessMarkers += 0.5f;
                            break;
                        case Marker.MarkerState.Late:
                            lateTotal++;
                            totalSuccessMarkers += 0.5f;
                            break;
                        case Marker.MarkerState.Perfect:
                            perfectTotal++;
                            totalSuccessMarkers += 1f;
                            break;
                    }
                    totalMarkers++;
                }
            }

            // Each percentage is truncated by the int cast. Perfect is taken as the remainder so
            // the four shown values always add up to 100 and absorb the rounding loss. For
            // example, 1 miss, 1 early and 1 perfect out of 3 show 33%, 33%, 0% and 34%.
            int missPercentage = ((int) ((missTotal/totalMarkers)*100));
            int earlyPercentage = ((int) ((earlyTotal/totalMarkers)*100));
            int latePercentage = ((int) ((lateTotal/totalMarkers)*100));
            int perfectPercentage = 100 - (missPercentage + earlyPercentage + latePercentage);
            
            _missResultLabel.IsVisible = true;
            _missResultLabel.Text = missPercentage + "%";
            _earlyResultLabel.IsVisible = true;
            _earlyResultLabel.Text = earlyPercentage + "%";
            _lateResultLabel.IsVisible = true;
            _lateResultLabel.Text = latePercentage + "%";
            _perfectResultLabel.IsVisible = true;
            _perfectResultLabel.Text = perfectPercentage + "%";
            _percentageResultLabel.IsVisible = true;
            // Weighted success over all counted markers. With 10 markers (2 miss, 2 early, 1 late,
            // 5 perfect), the sum is 1 + 0.5 + 5 = 6.5, giving "RESULT : 65%".
            _percentageResultLabel.Text = "RESULT : " + ((int)((totalSuccessMarkers/totalMarkers)*100)) + "%";
        }
        /// <summary>
        /// Shows text such as "1.5x 200" (the float uses current-culture formatting). Resetting the
        /// elapsed time restarts the display period, so a new call keeps the label up.
        /// </summary>
        public void ActivateLivePoints(float multiplier, int livePoints)
        {
            _livePointsLabel.Text = multiplier + "x " + livePoints;
            _livePointsLabel.IsVisible = true;
            _livePointsElapsedTime = 0;
        }


        /// <summary>
        /// Does not call HideAll, so the label overlays whatever mode is active until the next mode
        /// switch.
        /// </summary>
        public void ActivateNewRecord()
        {
            _newRecordLabel.IsVisible = true;
        }

        /// <summary>
        /// Hides and stops all feeds first, so only the most recent judgement animates.
        /// </summary>
        public void ActivateFeed(Marker.MarkerState markerState)
        {
            HideFeeds();
            _feedImages[markerState].IsVisible = true;
            _feedImages[markerState].Start();
        }

        /// <summary>
        /// Overlay only; like the new-record label it is cleared by the next HideAll.
        /// </summary>
        public void ActivateControllerLocked()
        {
            _controllerLocked.IsVisible = true;
        }

        public void DeactivateControllerLocked()
        {
            _controllerLocked.IsVisible = false;
        }
        
        #endregion

        #region Content Loading and Unloading
        /// <summary>
        /// Registers every element with the catalogue; visibility is left untouched and stays
        /// controlled by the Activate* methods.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            catalogue.Add(_scoringBackgroundImage);

            catalogue.Add(_scoreBackground);
            catalogue.Add(_pointsLabel);
            catalogue.Add(_livePointsLabel);
            catalogue.Add(_newRecordLabel);
            catalogue.Add(_missResultLabel);
            catalogue.Add(_earlyResultLabel);
            catalogue.Add(_lateResultLabel);
            catalogue.Add(_perfectResultLabel);
            catalogue.Add(_percentageResultLabel);

            for(int i = 0; i < GameConfig.MAX_LIFE; ++i)
            {
                catalogue.Add(_livesImages[i]);
                catalogue.Add(_livesEmptyImages[i]);
            }

            catalogue.Add(_gauge);

            catalogue.Add(_feedImages[Marker.MarkerState.Miss]);
            catalogue.Add(_feedImages[Marker.MarkerState.Early]);
            catalogue.Add(_feedImages[Marker.MarkerState.Late]);
            catalogue.Add(_feedImages[Marker.MarkerState.Perfect]);

            var level = ((PlayGameState)Application.GameState).Level;
            // The level-title, splash, count and zero-lives elements are registered only for a
            // level in 1 to MAX_LEVEL.
            if (1 <= level && level <= GameConfig.MAX_LEVEL)
            {
                catalogue.Add(_levelTitle);
                catalogue.Add(_narrationStartImage);
                catalogue.Add(_scoreCountLabel);
                catalogue.Add(_narrationCountLabel);
                catalogue.Add(_zeroLivesLabel);
            }
            catalogue.Add(_controllerLocked);
        }

        #endregion
        #region Update and Draw

        /// <summary>
        /// Runs only while the label is shown. Once the accumulated seconds reach
        /// HUDConfig.scoreCurrentTime, the label hides and stops accumulating until
        /// ActivateLivePoints shows it again.
        /// </summary>
        private void UpdateLivePoints(GameTime gameTime)
        {
            if (_livePointsLabel.IsVisible)
            {
                _livePointsElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (_livePointsElapsedTime >= HUDConfig.scoreCurrentTime)
                {
                    _livePointsLabel.IsVisible = false;
                }
            }
        }

        public void UpdateMenu(GameTime gameTime)
        {
            Player player = ((PlayGameState)Application.GameState).Player;
            if (player != null)
            {
                // The label text is the last drawn score; a mismatch means the score changed since
                // the last frame.
                if (int.Parse(_pointsLabel.Text) != player.Points)
                {
                    _pointsLabel.Text = player.Points.ToString();

                    // Each score change starts a timer whose callback flips the label between
                    // white and aquamarine. A one-shot timer, created with 1, then stops that
                    // blinker and restores white, so the color ends on white.
                    var blinkLabelTimer = Timer.Create(0.1f, true, delegate { _pointsLabel.TextColor = _pointsLabel.TextColor == LabelNormalColor ? LabelBlinkColor : LabelNormalColor; });

                    Timer.Create(1f, false, delegate { blinkLabelTimer.Stop();  _pointsLabel.TextColor = LabelNormalColor;});
                }

                // Updating the cache before redrawing means the hearts are rebuilt once per
                // change, not every frame.
                if (currentLives != player.Lives)
                {
                    currentLives = player.Lives;
                    ShowLifes(true);
                }
                if (currentGauge != player.ConsecutiveSuccess)
                {
                    currentGauge = player.ConsecutiveSuccess;
                    ShowGauge(true);
                }
                // Live-points timing advances only while a player exists, since it sits inside the
                // null check.
                UpdateLivePoints(gameTime);
            }
        }

        #endregion

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
        #endregion

        #region Private Methods

        #endregion
    }
}
