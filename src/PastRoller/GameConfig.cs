/*
 * Holds compile-time settings for the game: level numbers for the story and menu states, life and
 * highscore limits, window and render resolution, SunBurn rendering quality choices and font asset
 * paths.
 */
using SynapseGaming.LightingSystem.Core;

namespace PastRoller
{
    public class GameConfig
    {
        /// <summary>
        /// The story and menu numbers sit outside 1 to MAX_LEVEL: main menu is -1, intro is 0,
        /// outro is 5, just past 4, and credits is 6.
        /// </summary>
        public const int MAX_LEVEL = 4;

        // No levels played
        public const int NONE_LEVEL = int.MinValue;
        // Game Die
        public const int MAIN_MENU = -1;

        // Story
        public const int INTRO_LEVEL = 0;
        public const int OUTRO_LEVEL = 5;
        public const int CREDITS_LEVEL = 6;

        // Marker
        public const int MAX_LIFE = 5;
        public const int DEFAULT_LIFE = 2;
        public const int MAX_CONSECUTIVE_SUCCESS = 5;

        // Highscores
        public const int MAX_HIGHSCORES = 10;

        // Window

        public const bool FullScreen = false;
        public const bool MultiSampling = true;
        /// <summary>
        /// The window size and the GameResolution size below share one ratio: 1280/720 and 800/450
        /// both reduce to 16/9.
        /// </summary>
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;

        public const bool AllowUserResizing = false;
        public const int GameResolutionWidth = 800;
        public const int GameResolutionHeight = 450;

        // These two are not supported on Xbox
        public const DetailPreference EffectDetail = DetailPreference.Low;
        public const DetailPreference LightingDetail = DetailPreference.Medium;

        // Sets MaxAnisotropy (eg: 1-NO, 2,4,8,16) to use when rendering
        public const int MaxAnisotropy = 4;
        public const DetailPreference PostProcessingDetail = DetailPreference.Medium;
        public const DetailPreference ShadowDetail = DetailPreference.Medium;
        public const float ShadowQuality = 1.0f;
        

        public const SamplingPreference TextureSampling = SamplingPreference.Anisotropic;
        public const DetailPreference FrameBufferPrecisionMode = DetailPreference.Medium;
        public const DetailPreference FrameBufferLightingRange = DetailPreference.Medium;

        //Font ressources
        public const string DefaultFont = "Fonts/04b03b";
        public const string NarrationFont = "Fonts/Font";
        public const string NarrationFontBold = "Fonts/FontBold";
    }
}
