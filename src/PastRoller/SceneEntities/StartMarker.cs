/*
 * Base for markers that begin a held trail. While the marker waits, pressing its button with the
 * ball inside its box completes it, and letting the ball get past it by the death-zone offset
 * fails it. Completing it scores the hit, puts the player on the trail and records this marker as
 * the trail owner. From then on, each Update adds per-second points while the button is held, and
 * releasing the button ends the trail and clears the live points. Subclasses choose the button and
 * set the scoring values.
 */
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
    public abstract class StartMarker : Marker
    {
        public int PointsPerSecond
        {
            get;
            protected set;
        }

        /// <summary>
        /// Leftover fractional point carried between ComputeLivePoints calls; it is never reset
        /// here, so it also carries into a later trail.
        /// </summary>
        private float _livePointsFraction;

        public StartMarker()
            : base()
        { }

        /// <summary>
        /// Input and hit tests run in the custom render pass, only while the player is enabled and
        /// the marker is waiting; a hit returns early so the same pass cannot also fail the marker.
        /// </summary>
        public override void RenderCustomPass(ISceneState scenestate)
        {
            if (((PlayGameState)Application.GameState).Player.Enabled && (State == MarkerState.Waiting))
            {
                PlayerBall ball = ((PlayGameState)Application.GameState).PlayerBall;

                if (GetInputButton().IsDown)
                {
                    if (WorldBoundingBox.Intersects(ball.WorldBoundingSphere))
                    {
                        CompleteMarker(ball.World.Translation);
                        return;
                    }
                }

                // Fails once the marker's centre X is at or behind the ball's X minus
                // DeathZoneOffset: with the ball at X 20 and an offset of 5, a marker centred at
                // 15 or less fails.
                if (WorldBoundingSphere.Center.X <= ball.World.Translation.X - ball.DeathZoneOffset)
                    FailMarker();
            }
        }

        public override void CompleteMarker(Vector3 position)
        {
            if (State == MarkerState.Waiting)
            {
                // UpdateState receives the ball position before scoring, and ActivateFeed then
                // gets whatever State it leaves.
                UpdateState(position);
                
                //show score 
                int score = ComputePoints();
                ((PlayGameState)Application.GameState).Player.LivePoints = score;

                ((PlayGameState)Application.GameState).Player.AddSucess();

                BlinkMarker(0.05f);
                TerminateParticles();
                ((PlayGameState)Application.GameState).ActivateFeed(State);
                ((PlayGameState)Application.GameState).Player.OnTrail = true;
                ((PlayGameState)Application.GameState).Player.TrailMarker = this;

            }
        }

        /// <summary>
        /// Returns whole points and carries the fraction to the next call: at 50 points per second
        /// a 16 ms frame yields 0.8, which the next frame completes.
        /// </summary>
        public int ComputeLivePoints(float duration) 
        {
            float livepoints = PointsPerSecond * duration + _livePointsFraction;
            _livePointsFraction = livepoints - (int)livepoints;
            return (int)livepoints;
        }

        public override void Update(GameTime gametime)
        {
            base.Update(gametime);
            // Only the start marker of the trail being held adds its points.
            if (((PlayGameState)Application.GameState).Player.Enabled && ((PlayGameState)Application.GameState).Player.OnTrail && ((PlayGameState)Application.GameState).Player.TrailMarker == this)
            {
                // Releasing the button ends the trail: live points drop to 0, ResetSucess is
                // called, and the return skips adding points for this frame.
                if (GetInputButton().IsReleased)
                {
                    ((PlayGameState)Application.GameState).Player.OnTrail = false;
                    ((PlayGameState)Application.GameState).Player.LivePoints = 0;
                    ((PlayGameState)Application.GameState).Player.ResetSucess();
                    return;
                }
                // Points are added only while the button stays held.
                int livepoints = ComputeLivePoints((float)gametime.ElapsedGameTime.TotalSeconds);
                ((PlayGameState)Application.GameState).Player.LivePoints += livepoints;
            }
        }
    }
}
