namespace PastRoller
{
    /// <summary>
    /// One high score row, kept in the SaveGameData arrays of its difficulty.
    /// </summary>
    public struct HighScoreItem
    {
        public string Name;
        public int Score;
        public int Level;
        public int Lives;
    }
}
