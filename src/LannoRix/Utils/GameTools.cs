using System;

namespace LannoRix.Utils
{
    class GameTools
    {
        /// <summary>
        /// Maps level numbers 0 to 6 to scene names; 1 to 4 are numbered levels and anything else
        /// throws.
        /// </summary>
        public static string LevelNameFactory(int level)
        {
            if (1 <= level && level <= 4)
                return "Level_" + level;
            if(level == 0)
                return "Level_Intro";
            if(level == 5)
                return "Level_Outro";
            if (level == 6)
                return "Level_Credits";
            throw new Exception("Unknown level");
        }
    }
}
