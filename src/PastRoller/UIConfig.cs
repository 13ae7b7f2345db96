/*
 * Pixel layout constants for the main menu, the HUD, end-of-level, highscore and buy screens, plus
 * button vibration and narration timing values.
 */
namespace PastRoller
{
    /// <summary>
    /// The main menu buttons share X 70 and stack downward. The Y gap is 40 within the story pair
    /// and within highscore, controls and credits, and 60 between groups.
    /// </summary>
    class MainMenuConfig
    {
        // Main Menu
        public const int mainMenuButtonX = 70;
        public const int mainMenuStoryY = 240;
        public const int mainMenuStoryPlusY = 280;
        public const int mainMenuHighscoreY = 340;
        public const int mainMenuControlsY = 380;
        public const int mainMenuCreditsY = 420;
        public const int mainMenuTrialY = 480;
        public const int mainMenuExitY = 540;
    }

    /// <summary>
    /// HUD layout in pixels; negative X values are offsets from the right edge.
    /// </summary>
    class HUDConfig
    {
        // HUD
        public const int hearthX = -203;
        public const int hearthY = 55;
        public const int hearthSpacing = 80;
        public const float hearthScale = 0.6f;

        public const int harmonyX = -137;
        public const int harmonyY = 22;

        public const int scoreBgX = 25;
        public const int scoreBgY = 27;
        public const int scoreTotalX = 50;
        public const int scoreTotalY = 77;

        public const int scoreCurrentX = -230;
        public const int scoreCurrentY = 370;

        public const int scoreMessageX = -550;
        public const int scoreMessageY = 250;

        public const float scoreCurrentTime = 0.5f;

        public const int needOneHeartX = 57;
        public const int needOneHeartY = 480;

        // End Level

        public const int endLevelScoreTotalX = 55;
        public const int endLevelScoreTotalY = 320;

        public const int newRecordX = 333;
        public const int newRecordY = 320;

        // Marker results
        public const int missResultX = 1075;
        /// <summary>
        /// All four marker results share Y 579 and run left to right as perfect 130, early 436,
        /// late 769 and miss 1075, which are 306, 333 and 306 pixels apart.
        /// </summary>
        public const int missResultY = 579;
        public const int earlyResultX = 436;
        public const int earlyResultY = 579;
        public const int lateResultX = 769;
        public const int lateResultY = 579;
        public const int perfectResultX = 130;
        public const int perfectResultY = 579;

        /// <summary>
        /// Y 320 is shared with endLevelScoreTotalY and newRecordY, so these three sit on one row.
        /// </summary>
        public const int synchronicityResultX = 704;
        public const int synchronicityResultY = 320;

        // Button Visuals
        public const int buttonsSpacing = 180;
        public const int buttonsY = 60;


        // Highscores

        public const int hightscoreLevelX = 43;
        public const int hightscoreLevelImageX = 50;
        public const int hightscoreLevelY = 150;
        public const int hightscoreLevelImageY = 260;
        public const int hightscoreLevelSpacing = 230;
        public const int hightscoreLevelImageSpacing = 1300;

        public const int hightscoreLeaderboardY = 260;

        public const int rankColumnLabelX = -350;
        public const int nameColumnLabelX = 75;
        public const int scoreColumnLabelX = 400;

        // BuyMenu
        public const int buyMenuBuyButtonX = 49;
        /// <summary>
        /// The buy and cancel buttons share X 49 and sit 200 pixels apart vertically.
        /// </summary>
        public const int buyMenuBuyButtonY = 300;
        public const int buyMenuCancelButtonX = 49;
        public const int buyMenuCancelButtonY = 500;

        // Button vibration
        public const float buttonVibrationFrequency = 0.5f;
        public const int buttonVibrationDuration = 200;
    }

    public class NarrationConfig
    {
        // The gap time beetwin two slides.
        public const float narrationGapTime = 0.5f;

        // Narration slide counter.
        public const int narrationCounterX = -130;
        public const int narrationCounterY = 30;
    }
    
}
