using PastRoller.UI;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Logic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using PastRoller.Game;

namespace PastRoller.SceneEntities
{
    /// <summary>
    /// A marker the player completes by holding its button while the ball overlaps it; holding on
    /// afterwards keeps adding points.
    /// </summary>
    public abstract class StartMarker : Marker
    {
        public int PointsPerSecond
        {
            get;
            protected set;
        }

        public StartMarker()
            : base()
        { }

        /// <summary>
        /// Hit testing happens here rather than in Update, so it runs only when the custom pass is
        /// rendered.
        /// </summary>
        public override void RenderCustomPass(ISceneState scenestate)
        {
            if (((Agent)((PlayGameState)Application.GameState).Player).Enabled && (State == MarkerState.Waiting))
            {
                PlayerBall ball = ((PlayGameState)Application.GameState).PlayerBall;

                if (GetInputButton().IsDown)
                {
                    // Button held but no overlap yet falls through to the miss check below.
                    if (WorldBoundingBox.Intersects(ball.WorldBoundingSphere))
                    {
                        CompleteMarker(ball.World.Translation);
                        return;
                    }
                }

                // Fails once the marker is behind the ball by more than DeathZoneOffset.
                if (WorldBoundingSphere.Center.X <= ball.World.Translation.X - ball.DeathZoneOffset)
                    FailMarker();
            }
        }

        /// <summary>
        /// Guarded by Waiting so a second hit cannot score twice.
        /// </summary>
        public override void CompleteMarker(Vector3 position)
        {
            if (State == MarkerState.Waiting)
            {
                // UpdateState comes first so ComputePoints and ActivateFeed see the resulting
                // state.
                UpdateState(position);
                
                //show score 
                int score = ComputePoints();
                ((PlayGameState)Application.GameState).Player.LivePoints = score;

                ((PlayGameState)Application.GameState).Player.AddSucess();

                BlinkMarker(0.05f);
                TerminateParticles();
                ((PlayGameState)Application.GameState).ActivateFeed(State);
                ((PlayGameState)Application.GameState).Player.OnTrail = true;

            }
        }

        /// <summary>
        /// Truncates toward zero: at 50 points per second a 16 ms frame yields (int)0.8 = 0.
        /// </summary>
        public int ComputeLivePoints(float duration) 
        {
            float livepoints = 0;
            livepoints = (float)(PointsPerSecond * duration);
            return (int)livepoints;
        }

        public override void Update(GameTime gametime)
        {
            base.Update(gametime);
            if (((Agent)((PlayGameState)Application.GameState).Player).Enabled && ((PlayGameState)Application.GameState).Player.OnTrail)
            {
                if (GetInputButton().IsReleased)
                {
                    ((PlayGameState)Application.GameState).Player.OnTrail = false;
                    ((PlayGameState)Application.GameState).Player.LivePoints = 0;
                    ((PlayGameState)Application.GameState).Player.ResetSucess();
                }
                // Points are still added on the frame the button is released, after LivePoints was
                // reset.
                int livepoints = ComputeLivePoints((float)gametime.ElapsedGameTime.TotalSeconds);
                ((PlayGameState)Application.GameState).Player.LivePoints += livepoints;
            }
        }
    }
}
