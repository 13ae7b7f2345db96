/*
 * Watches one player's buttons for a fixed sequence and raises Success once every button in it has
 * been pressed in order. AddInput appends buttons to the sequence, and Update must then be called
 * each frame. Update ages the current attempt and, when a PlayerInput is set, tests only the next
 * expected button. A partly entered sequence is dropped after more than two seconds without a
 * correct press. A wrong button does not reset it; the sequence simply does not advance.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;

namespace PastRoller.Game
{
    public class CheatCode
    {
        public enum CheatButtton
        {
            A,
            B,
            BackButton,
            DpadDButton,
            DpadLButton,
            DpadRButton,
            DpadUButton,
            LeftStickClickButton,
            RightStickClickButton,
            ShoulderLButton,
            ShoulderRButton,
            StartButton,
            XButton,
            YButton,
        }

        private PlayerInput _playerInput;
        /// <summary>
        /// The expected sequence, in order. It must hold at least one button before Update runs
        /// with a PlayerInput set, because CheckInput indexes it directly.
        /// </summary>
        private List<CheatButtton> _inputs;
        /// <summary>
        /// Position in _inputs of the button to be matched next; it returns to 0 on timeout and on
        /// success.
        /// </summary>
        private int _nextInputIndex;
        /// <summary>
        /// True while a sequence is partly entered; only then does _elapsedTime accumulate.
        /// </summary>
        private bool _inAction;
        /// <summary>
        /// Seconds since the last correct press; each match resets it.
        /// </summary>
        private float _elapsedTime;

        public PlayerInput PlayerInput
        {
            get { return _playerInput; }
            set { _playerInput = value; }
        }

        public CheatCode(PlayerInput playerInput)
        {
            _playerInput = playerInput;
            _inputs = new List<CheatButtton>();
            _nextInputIndex = 0;

            _inAction = false;
            _elapsedTime = 0;
        }

        private void OnSuccess(object sender, EventArgs e)
        {
            if (Success != null)
            {
                Success(sender, e);
            }
        }

        public event EventHandler Success;

        public void AddInput(CheatButtton inputButton)
        {
            _inputs.Add(inputButton);
        }

        public void Update(GameTime gameTime)
        {
            // Ageing runs before CheckInput, so a press in the same frame as the timeout is
            // matched against the first button again. Example: with the sequence Up, Up, Down, Up
            // is pressed and then 2.1 seconds pass with no second Up, so _nextInputIndex returns
            // to 0.
            if (_inAction)
            {
                _elapsedTime += (float) gameTime.ElapsedGameTime.TotalSeconds;
                if (_elapsedTime > 2)
                {
                    //Reset combo
                    _inAction = false;
                    _nextInputIndex = 0;
                    _elapsedTime = 0;
                }
            }

            if (_playerInput != null)
            {
                CheckInput();
            }
        }

        private bool ButtonIsPressed(CheatButtton cheatButton)
        {
            var result = false;
            // Maps each CheatButtton value to the matching PlayerInput button; a value with no
            // case yields false.
            switch (cheatButton)
            {
                case CheatButtton.A:
                    result = _playerInput.Buttons.A.IsPressed;
                    break;
                case CheatButtton.B:
                    result = _playerInput.Buttons.B.IsPressed;
                    break;
                case CheatButtton.BackButton:
                    result = _playerInput.Buttons.Back.IsPressed;
                    break;
                case CheatButtton.DpadDButton:
                    result = _playerInput.Buttons.DpadDown.IsPressed;
                    break;
                case CheatButtton.DpadLButton:
                    result = _playerInput.Buttons.DpadLeft.IsPressed;
                    break;
                case CheatButtton.DpadRButton:
                    result = _playerInput.Buttons.DpadRight.IsPressed;
                    break;
                case CheatButtton.DpadUButton:
                    result = _playerInput.Buttons.DpadUp.IsPressed;
                    break;
                case CheatButtton.LeftStickClickButton:
                    result = _playerInput.Buttons.LeftStickClick.IsPressed;
                    break;
                case CheatButtton.RightStickClickButton:
                    result = _playerInput.Buttons.RightStickClick.IsPressed;
                    break;
                case CheatButtton.ShoulderLButton:
                    result = _playerInput.Buttons.LeftShoulder.IsPressed;
                    break;
                case CheatButtton.ShoulderRButton:
                    result = _playerInput.Buttons.RightShoulder.IsPressed;
                    break;
                case CheatButtton.StartButton:
                    result = _playerInput.Buttons.Start.IsPressed;
                    break;
                case CheatButtton.XButton:
                    result = _playerInput.Buttons.X.IsPressed;
                    break;
                case CheatButtton.YButton:
                    result = _playerInput.Buttons.Y.IsPressed;
                    break;
            }

            return result;
        }

        private void CheckInput()
        {
            // Only the expected button is tested, so presses of other buttons neither advance nor
            // break the sequence.
            if (ButtonIsPressed(_inputs[_nextInputIndex]))
            {
                if (!_inAction)
                {
                    _inAction = true;
                }

                _nextInputIndex++;
                _elapsedTime = 0;

                // Completing the last button rewinds to the start before the event fires, so
                // handlers see a fresh state and the code can be entered again.
                if (_nextInputIndex >= _inputs.Count)
                {
                    _inAction = false;
                    _nextInputIndex = 0;
                    OnSuccess(this, EventArgs.Empty);
                }
            }
        }
    }
}
