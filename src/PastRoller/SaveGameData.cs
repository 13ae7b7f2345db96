/*
 * Holds a player's saved progress: name, chosen difficulty, and a separate highest level and
 * high-score list for each difficulty.
 */
using Indiefreaks.Xna.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace PastRoller
{
    public enum Difficulty
    {
        /// <summary>
        /// Values start at 1, so a Difficulty field left at its default holds 0, which names no
        /// member.
        /// </summary>
        Normal = 1,
        Plus = 2
    }

    public struct SaveGameData
    {
        public string PlayerName;
        public int NormalMaxLevel;
        public int PlusMaxLevel;
        public Difficulty Difficulty;
        public HighScoreItem[] NormalHighScoreItems;
        public HighScoreItem[] PlusHighScoreItems;
    }
}
