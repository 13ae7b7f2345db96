/*
 * Scripts the player ball for a span of level time. When the event begins it disables the player
 * and locks the controller, each OnProcess call applies the chosen action to the ball, and when
 * the event ends it hands control back. The end step undoes what the begin step set, so the two
 * are expected to run as a pair. For shrink and expand actions the end step also clears the ball's
 * shrink flag.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Logic;
using Microsoft.Xna.Framework;
using PastRoller.Managers;
using PastRoller.SceneEntities;
using PastRoller.UI;

namespace PastRoller.Game
{
    public class ControlTimeEvent : TimeEvent
    {
        /// <summary>
        /// Action applied to the ball on each OnProcess call; None leaves the ball alone and only
        /// holds player input off for the span.
        /// </summary>
        public enum ControlAction 
        {
            None,
            Jump,
            HightJump,
            Shrink,
            Expand
        }

        public ControlAction Action
        {
            get;
            private set;
        }

        public ControlTimeEvent(float startTime, float endTime, ControlAction action)
            :base(startTime,endTime)
        {
            Action = action;
        }

        public override void OnBeginTimeEvent()
        {
            base.OnBeginTimeEvent();
            ((PlayGameState)Application.GameState).Player.Enabled = false;
            ((PlayGameState)Application.GameState).ActivateControllerLocked();
        }

        /// <summary>
        /// Applies the action on every call and keeps no record of whether it already ran; Shrink
        /// and Expand both go through PlayerBall.Shrink and differ only in the ShrinkType passed.
        /// </summary>
        public override void OnProcess(GameTime gameTime)
        {
            PlayerBall ball = ((PlayGameState)Application.GameState).PlayerBall;

            switch (Action)
            {
                case ControlAction.None:
                    break;
                case ControlAction.Jump:
                    ball.Jump(PlayerBall.JumpType.NormalJump);
                    break;
                case ControlAction.HightJump:
                    ball.Jump(PlayerBall.JumpType.HighJump);
                    break;
                case ControlAction.Shrink:
                    ball.Shrink(PlayerBall.ShrinkType.Shrink);
                    break;
                case ControlAction.Expand:
                    ball.Shrink(PlayerBall.ShrinkType.Expand);
                    break;
            }
        }

        public override void OnEndTimeEvent()
        {
            base.OnEndTimeEvent();
            ((PlayGameState)Application.GameState).Player.Enabled = true;
            ((PlayGameState)Application.GameState).DeactivateControllerLocked();

            // Only the size-changing actions leave state behind, so IsShrink is cleared for them
            // and the ball does not stay flagged as shrunk after the scripted span.
            switch (Action)
            {
                case ControlAction.None:
                case ControlAction.Jump:
                case ControlAction.HightJump:
                    break;
                case ControlAction.Shrink:
                case ControlAction.Expand:
                    ((PlayGameState)Application.GameState).PlayerBall.IsShrink = false;
                    break;
            }
        }
    }
}
