/*
 * Turns a player's face-button input into jump and shrink actions on the PlayerBall owned by this
 * behavior's agent, once per command run. A, and from level 3 also Y, are buffered for a short
 * window, so an early press still jumps once the ball is free. X, and from level 4 also B, act
 * only while held. Releasing any of the four buttons ends a shrink in progress.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Logic;
using SynapseGaming.LightingSystem.Components;

namespace PastRoller.Logic.Behaviors
{
    internal class PlayerInputBehavior : Behavior
    {
        public enum ButttonStack
        {
            /// <summary>
            /// Members start at 1, so the field's default of 0 matches no case in ReadPlayerInput's
            /// switch.
            /// </summary>
            A = 1,
            B,
            X,
            Y,
        };

        private readonly int _level;
        private PastRoller.SceneEntities.PlayerBall _playerBall;
        private ButttonStack buttonStack;
        /// <summary>
        /// Game time in seconds up to which the stored button still triggers its action.
        /// </summary>
        private float buttonStackExpirationTime;
        private float inputGap = PlayerConfig.InputGap;

        public PlayerInputBehavior(int level)
        {
            // The buffer window shrinks as the game speeds up; with a SpeedUp of 2 it is half of
            // PlayerConfig.InputGap.
            inputGap /= ((PlayGameState) Application.GameState).SpeedUp;
            _level = level;
            AddLocalCommand(new ClientCommand(ReadPlayerInput));
        }

        public override void Initialize()
        {
            base.Initialize();

            _playerBall = Agent.ParentObject as PastRoller.SceneEntities.PlayerBall;
        }

        public void Reset()
        {
            buttonStackExpirationTime = 0;
        }

        public object ReadPlayerInput(Command command)
        {
            var playerInput = ((PlayerAgent) Agent).Input;
            var totalGameTime = (float) GameApplication.GameTime.TotalGameTime.TotalSeconds;

            // Checks run in the priority A, Y, X, B, so only one button is stored per frame. X and
            // B set the expiry to the current time, which keeps them active for this frame only,
            // so they act only while held.
            if (playerInput.Buttons.A.IsPressed)
            {
                buttonStack = ButttonStack.A;
                buttonStackExpirationTime = totalGameTime + inputGap;
            }
            else if (_level >= 3 && playerInput.Buttons.Y.IsPressed)
            {
                buttonStack = ButttonStack.Y;
                buttonStackExpirationTime = totalGameTime + inputGap;
            }
            else if (playerInput.Buttons.X.IsDown)
            {
                buttonStack = ButttonStack.X;
                buttonStackExpirationTime = totalGameTime;
            }
            else if (_level >= 4 && playerInput.Buttons.B.IsDown)
            {
                buttonStack = ButttonStack.B;
                buttonStackExpirationTime = totalGameTime;
            }

            // A buffered action is retried each frame within its window; Jump also requires the
            // ball to be moving and grounded.
            if (totalGameTime <= buttonStackExpirationTime && !_playerBall.IsShrink && !_playerBall.IsJump)
            {
                switch (buttonStack)
                {
                    case ButttonStack.A:
                        _playerBall.Jump(PastRoller.SceneEntities.PlayerBall.JumpType.NormalJump);
                        break;
                    case ButttonStack.Y:
                        _playerBall.Jump(PastRoller.SceneEntities.PlayerBall.JumpType.HighJump);
                        break;
                    case ButttonStack.X:
                        _playerBall.Shrink(PastRoller.SceneEntities.PlayerBall.ShrinkType.Shrink);
                        break;
                    case ButttonStack.B:
                        _playerBall.Shrink(PastRoller.SceneEntities.PlayerBall.ShrinkType.Expand);
                        break;
                }
            }

            if (playerInput.Buttons.A.IsReleased ||
                playerInput.Buttons.X.IsReleased ||
                playerInput.Buttons.B.IsReleased ||
                playerInput.Buttons.Y.IsReleased)
            {
                if (_playerBall.IsShrink)
                {
                    _playerBall.IsShrink = false;
                }
            }

            return null;
        }
    }
}
