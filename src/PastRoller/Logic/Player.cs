using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Logic;
using Microsoft.Xna.Framework;
using PastRoller.Logic.Behaviors;
using PastRoller.Managers;
using PastRoller.SceneEntities;

namespace PastRoller.Logic
{
    /// <summary>
    /// The player's agent on the ball: hearts, score, success streak and the points of the trail
    /// being held. It ends the level once every marker is resolved.
    /// </summary>
    public class Player : PlayerAgent
    {
        private PlayerInputBehavior _inputBehavior;
        private Difficulty _difficulty;
        private bool _levelEnded;

        public int Lives { get; private set; }

        public int Points { get; private set; }

        /// <summary>
        /// Points earned by the marker being completed or the trail being held, not yet banked.
        /// </summary>
        public int LivePoints { get; set; }

        public int ConsecutiveSuccess { get; private set; }

        /// <summary>
        /// True while the button of a completed start marker is held.
        /// </summary>
        public bool OnTrail { get; set; }

        /// <summary>
        /// The start marker whose trail is held; only it adds the trail's points.
        /// </summary>
        public StartMarker TrailMarker { get; set; }

        public Difficulty Difficulty
        {
            set { _difficulty = value; }
        }

        /// <summary>
        /// The level speed, which multiplies the points banked.
        /// </summary>
        public float Multiplier
        {
            get { return ((PlayGameState)Application.GameState).SpeedUp; }
        }

        public Player()
        {
            Lives = GameConfig.DEFAULT_LIFE;
        }

        /// <summary>
        /// The input behavior needs the ball, so it is added once the agent has its parent object.
        /// </summary>
        public override void OnInitialize()
        {
            if (_inputBehavior == null)
            {
                _inputBehavior = new PlayerInputBehavior(((PlayGameState)Application.GameState).Level);
                Add(_inputBehavior);
            }

            base.OnInitialize();
        }

        public override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // The level ends once, while the player is enabled, when no marker is left waiting.
            if (_levelEnded || !Enabled)
                return;

            var markers = Application.SunBurn.GetManager<MarkerManager>(true).GetMarkers();
            if (markers.Count == 0)
                return;

            foreach (Marker marker in markers)
            {
                if (marker.State == Marker.MarkerState.Waiting)
                    return;
            }

            _levelEnded = true;
            ((PlayGameState)Application.GameState).OnEndLevel();
        }

        /// <summary>
        /// Every MAX_CONSECUTIVE_SUCCESS successes in a row add a heart, up to MAX_LIFE, and empty
        /// the gauge.
        /// </summary>
        public void AddSucess()
        {
            ConsecutiveSuccess++;

            if (ConsecutiveSuccess >= GameConfig.MAX_CONSECUTIVE_SUCCESS)
            {
                ConsecutiveSuccess = 0;

                if (Lives < GameConfig.MAX_LIFE)
                    SetLives(Lives + 1);
            }
        }

        /// <summary>
        /// A failure empties the gauge and costs a heart; in Plus difficulty losing the last heart
        /// ends the game.
        /// </summary>
        public void ResetSucess()
        {
            ConsecutiveSuccess = 0;

            if (Lives > 0)
            {
                SetLives(Lives - 1);

                if (Lives == 0 && _difficulty == Difficulty.Plus)
                    ((PlayGameState)Application.GameState).OnGameOver();
            }
        }

        public void Restart()
        {
            Lives = GameConfig.DEFAULT_LIFE;
            Points = 0;
            LivePoints = 0;
            ConsecutiveSuccess = 0;
            OnTrail = false;
            _levelEnded = false;

            if (_inputBehavior != null)
                _inputBehavior.Reset();
        }

        /// <summary>
        /// Shows the live points, then adds them, times the multiplier, to the score.
        /// </summary>
        public void BankLivePoints()
        {
            ((PlayGameState)Application.GameState).ActivateLivePoints();
            Points += (int)(LivePoints * Multiplier);
            LivePoints = 0;
        }

        /// <summary>
        /// The ball's trail follows the hearts left.
        /// </summary>
        private void SetLives(int lives)
        {
            Lives = lives;

            PlayerBall ball = ParentObject as PlayerBall;
            if (ball != null)
                ball.UpdateTrail(Lives);
        }
    }
}
