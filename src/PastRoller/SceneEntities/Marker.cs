using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Particles;
using Microsoft.Xna.Framework;
using PastRoller.Logic;
using PastRoller.Managers;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller.SceneEntities
{
    /// <summary>
    /// A point of the level where the player presses the marker's button while the ball overlaps
    /// it. The hit is graded by how close the ball is to the marker's centre; passing the marker
    /// without a hit is a miss.
    /// </summary>
    public abstract class Marker : SceneObject
    {
        public enum MarkerState
        {
            Waiting,
            Miss,
            Early,
            Late,
            Perfect
        }

        private const float BlinkDuration = 1f;

        protected ParticleTrigger _markerParticleTrigger;
        private bool _particlesSubmitted;
        private Timer _blinkTimer;
        private ObjectVisibility _visibility;

        public int PerfectPoints { get; protected set; }

        public int AlmostPoints { get; protected set; }

        /// <summary>
        /// Share of the marker's half width, around its centre, in which a hit is perfect.
        /// </summary>
        public float Margin { get; protected set; }

        public MarkerState State { get; private set; }

        /// <summary>
        /// Whether a hit adds a success and a miss costs a heart.
        /// </summary>
        protected virtual bool CountsAction
        {
            get { return true; }
        }

        protected Marker()
        {
            UpdateType = UpdateType.PerFrame;
            State = MarkerState.Waiting;
            _markerParticleTrigger = new ParticleTrigger();
        }

        public abstract Button GetInputButton();

        /// <summary>
        /// Whether the player's input completes the marker this frame, when the ball overlaps it.
        /// </summary>
        protected virtual bool IsInputTriggered(Player player)
        {
            return GetInputButton().IsPressed;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            if (manager.ManagerType == typeof(IObjectManager))
            {
                Application.SunBurn.GetManager<MarkerManager>(true).AddMarker(this);
                SubmitParticles();
            }
        }

        /// <summary>
        /// Hit testing happens in the custom pass, as in StartMarker.
        /// </summary>
        public override void RenderCustomPass(ISceneState scenestate)
        {
            PlayGameState gameState = (PlayGameState)Application.GameState;
            Player player = gameState.Player;

            if (player != null && player.Enabled && State == MarkerState.Waiting)
            {
                PlayerBall ball = gameState.PlayerBall;

                if (IsInputTriggered(player) && WorldBoundingBox.Intersects(ball.WorldBoundingSphere))
                    CompleteMarker(ball.World.Translation);
                else if (WorldBoundingSphere.Center.X <= ball.World.Translation.X - ball.DeathZoneOffset)
                    FailMarker();
            }

            base.RenderCustomPass(scenestate);
        }

        /// <summary>
        /// Grades the hit, banks the marker's points with the live points, counts a success and shows
        /// the feed.
        /// </summary>
        public virtual void CompleteMarker(Vector3 position)
        {
            if (State != MarkerState.Waiting)
                return;

            PlayGameState gameState = (PlayGameState)Application.GameState;

            UpdateState(position);

            gameState.Player.LivePoints += ComputePoints();
            gameState.Player.BankLivePoints();
            if (CountsAction)
                gameState.Player.AddSucess();

            BlinkMarker(0.05f);
            TerminateParticles();
            gameState.ActivateFeed(State);
        }

        protected void FailMarker()
        {
            PlayGameState gameState = (PlayGameState)Application.GameState;

            State = MarkerState.Miss;
            TerminateParticles();
            if (CountsAction)
                gameState.Player.ResetSucess();
            gameState.ActivateFeed(State);
        }

        /// <summary>
        /// Perfect within Margin times the half width of the centre along X, otherwise Early before
        /// the centre and Late after it.
        /// </summary>
        protected void UpdateState(Vector3 position)
        {
            BoundingBox box = WorldBoundingBox;
            float centre = (box.Min.X + box.Max.X) / 2f;
            float halfWidth = (box.Max.X - box.Min.X) / 2f;
            float distance = position.X - centre;

            if (System.Math.Abs(distance) <= Margin * halfWidth)
                State = MarkerState.Perfect;
            else
                State = distance < 0 ? MarkerState.Early : MarkerState.Late;
        }

        protected int ComputePoints()
        {
            switch (State)
            {
                case MarkerState.Perfect:
                    return PerfectPoints;
                case MarkerState.Early:
                case MarkerState.Late:
                    return AlmostPoints;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Hides and shows the marker every period for BlinkDuration seconds, ending shown.
        /// </summary>
        protected void BlinkMarker(float period)
        {
            StopBlinking();

            _visibility = Visibility;
            int toggles = 2 * (int)(BlinkDuration / (2 * period));
            _blinkTimer = Timer.Create(period, true, delegate(Timer timer)
            {
                Visibility = Visibility == ObjectVisibility.HideAll ? _visibility : ObjectVisibility.HideAll;
                if (--toggles <= 0)
                    StopBlinking();
            });
        }

        protected void TerminateParticles()
        {
            if (_particlesSubmitted)
            {
                Application.SunBurn.ObjectManager.Remove(_markerParticleTrigger);
                _particlesSubmitted = false;
            }
        }

        /// <summary>
        /// Makes the marker wait for the player again, with its particles.
        /// </summary>
        public void Reset()
        {
            StopBlinking();
            State = MarkerState.Waiting;
            SubmitParticles();
        }

        private void SubmitParticles()
        {
            if (!_particlesSubmitted)
            {
                _markerParticleTrigger.World = World;
                Application.SunBurn.ObjectManager.Submit(_markerParticleTrigger);
                _particlesSubmitted = true;
            }
        }

        private void StopBlinking()
        {
            if (_blinkTimer != null)
            {
                _blinkTimer.Stop();
                _blinkTimer = null;
                Visibility = _visibility;
            }
        }
    }
}
