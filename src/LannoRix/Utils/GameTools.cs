/*
 * Maps a level number to its scene name: 1 through MAX_LEVEL give "Level_" plus the number (3
 * gives "Level_3"), the intro, outro and credits constants get fixed names, and anything else
 * throws.
 */
using System;
using PastRoller;

namespace LannoRix.Utils
{
    class GameTools
    {
        public static string LevelNameFactory(int level)
        {
            if (1 <= level && level <= GameConfig.MAX_LEVEL)
                return "Level_" + level;
            if(level == GameConfig.INTRO_LEVEL)
                return "Level_Intro";
            if(level == GameConfig.OUTRO_LEVEL)
                return "Level_Outro";
            if (level == GameConfig.CREDITS_LEVEL)
                return "Level_Credits";
            throw new Exception("Unknown level");
        }
    }
}
