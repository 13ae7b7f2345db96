using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Indiefreaks.Xna.Core;

namespace PastRoller
{
    /// <summary>
    /// The player's progress and high scores, written as XML to SaveGame/SaveGame.sav on the
    /// shared storage device.
    /// </summary>
    public class SaveGame
    {
        private const string ContainerName = "SaveGame";
        private const string FileName = "SaveGame.sav";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SaveGameData));

        private SaveGameData _data;

        public SaveGame()
        {
            _data = new SaveGameData
            {
                Difficulty = Difficulty.Normal,
                NormalHighScoreItems = new HighScoreItem[0],
                PlusHighScoreItems = new HighScoreItem[0]
            };
        }

        public Difficulty Difficulty
        {
            get { return _data.Difficulty; }
            set { _data.Difficulty = value; }
        }

        public void Load()
        {
            Application.Storage.SharedDevice.Load(ContainerName, FileName, stream => _data = (SaveGameData)Serializer.Deserialize(stream));
        }

        public void Save()
        {
            Application.Storage.SharedDevice.Save(ContainerName, FileName, stream => Serializer.Serialize(stream, _data));
        }

        public int GetMaxLevel(Difficulty difficulty)
        {
            return difficulty == Difficulty.Plus ? _data.PlusMaxLevel : _data.NormalMaxLevel;
        }

        /// <summary>
        /// The max level only grows: a lower level than the saved one is ignored.
        /// </summary>
        public void SetMaxLevel(Difficulty difficulty, int level)
        {
            if (level <= GetMaxLevel(difficulty)) return;

            if (difficulty == Difficulty.Plus)
                _data.PlusMaxLevel = level;
            else
                _data.NormalMaxLevel = level;
        }

        /// <summary>
        /// The MAX_HIGHSCORES best scores of the level, best first, empty places filled with "NONE"
        /// and a score of 0.
        /// </summary>
        public List<HighScoreItem> GetHighScoreItems(Difficulty difficulty, int level)
        {
            var items = GetItems(difficulty).Where(item => item.Level == level).OrderByDescending(item => item.Score)
                .Take(GameConfig.MAX_HIGHSCORES).ToList();
            while (items.Count < GameConfig.MAX_HIGHSCORES)
                items.Add(new HighScoreItem { Name = "NONE", Score = 0, Level = level });

            return items;
        }

        public bool IsHighScore(Difficulty difficulty, int level, int points)
        {
            return points > GetHighScoreItems(difficulty, level)[GameConfig.MAX_HIGHSCORES - 1].Score;
        }

        /// <summary>
        /// Adds the score to its level's table, which keeps only its MAX_HIGHSCORES best.
        /// </summary>
        public void AddScore(int level, string name, int points, int lives, Difficulty difficulty)
        {
            var item = new HighScoreItem { Name = name, Score = points, Level = level, Lives = lives };
            var levelItems = GetItems(difficulty).Where(i => i.Level == level).Concat(new[] { item })
                .OrderByDescending(i => i.Score).Take(GameConfig.MAX_HIGHSCORES);
            var items = GetItems(difficulty).Where(i => i.Level != level).Concat(levelItems).ToArray();

            if (difficulty == Difficulty.Plus)
                _data.PlusHighScoreItems = items;
            else
                _data.NormalHighScoreItems = items;
        }

        private HighScoreItem[] GetItems(Difficulty difficulty)
        {
            return difficulty == Difficulty.Plus ? _data.PlusHighScoreItems : _data.NormalHighScoreItems;
        }
    }
}
