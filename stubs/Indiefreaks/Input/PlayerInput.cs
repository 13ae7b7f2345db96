// Stand-in for the Indiefreaks Game Framework (IGF): one player's gamepad; player one also plays on the keyboard.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XButtons = Microsoft.Xna.Framework.Input.Buttons;

namespace Indiefreaks.Xna.Input
{
    public class PlayerInput
    {
        private static readonly XButtons[] PadButtons =
        {
            XButtons.A, XButtons.B, XButtons.X, XButtons.Y, XButtons.Start, XButtons.Back,
            XButtons.DPadUp, XButtons.DPadDown, XButtons.DPadLeft, XButtons.DPadRight,
            XButtons.LeftShoulder, XButtons.RightShoulder, XButtons.LeftStick, XButtons.RightStick
        };

        private static readonly KeyValuePair<Keys, XButtons>[] KeyButtons =
        {
            new KeyValuePair<Keys, XButtons>(Keys.Enter, XButtons.A),
            new KeyValuePair<Keys, XButtons>(Keys.Escape, XButtons.B),
            new KeyValuePair<Keys, XButtons>(Keys.X, XButtons.X),
            new KeyValuePair<Keys, XButtons>(Keys.Y, XButtons.Y),
            new KeyValuePair<Keys, XButtons>(Keys.Space, XButtons.Start),
            new KeyValuePair<Keys, XButtons>(Keys.Back, XButtons.Back),
            new KeyValuePair<Keys, XButtons>(Keys.Up, XButtons.DPadUp),
            new KeyValuePair<Keys, XButtons>(Keys.Down, XButtons.DPadDown),
            new KeyValuePair<Keys, XButtons>(Keys.Left, XButtons.DPadLeft),
            new KeyValuePair<Keys, XButtons>(Keys.Right, XButtons.DPadRight)
        };

        private readonly List<Vibration> _vibrations = new List<Vibration>();
        private XButtons _previousDown;
        private bool _connected;
        private bool _vibrating;

        internal PlayerInput(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// Raised when this player's connected gamepad goes away.
        /// </summary>
        public event EventHandler Disconnected;

        public PlayerIndex PlayerIndex { get; private set; }

        public InputButtons Buttons { get; private set; }

        public InputThumbSticks ThumbSticks { get; private set; }

        public void AddVibration(Vibration vibration)
        {
            _vibrations.Add(vibration);
        }

        internal void Update(float elapsedMilliseconds)
        {
            var pad = GamePad.GetState(PlayerIndex);
            var down = (XButtons)0;
            foreach (var button in PadButtons)
                if (pad.IsButtonDown(button))
                    down |= button;
            var leftStick = pad.ThumbSticks.Left;

            if (PlayerIndex == PlayerIndex.One)
            {
                var keyboard = Keyboard.GetState();
                foreach (var pair in KeyButtons)
                    if (keyboard.IsKeyDown(pair.Key))
                        down |= pair.Value;
                if (keyboard.IsKeyDown(Keys.Left) != keyboard.IsKeyDown(Keys.Right))
                    leftStick.X = keyboard.IsKeyDown(Keys.Left) ? -1f : 1f;
                if (keyboard.IsKeyDown(Keys.Up) != keyboard.IsKeyDown(Keys.Down))
                    leftStick.Y = keyboard.IsKeyDown(Keys.Up) ? 1f : -1f;
            }

            Buttons = new InputButtons(_previousDown, down);
            ThumbSticks = new InputThumbSticks(leftStick);
            _previousDown = down;

            if (_connected && !pad.IsConnected)
                Disconnected?.Invoke(this, EventArgs.Empty);
            _connected = pad.IsConnected;

            UpdateVibrations(elapsedMilliseconds);
        }

        private void UpdateVibrations(float elapsedMilliseconds)
        {
            _vibrations.RemoveAll(vibration => vibration.RemainingMilliseconds <= 0f);
            float left = 0f, right = 0f;
            foreach (var vibration in _vibrations)
            {
                if (vibration.Side == Vibration.Motor.Left)
                    left = Math.Max(left, vibration.Frequency);
                else
                    right = Math.Max(right, vibration.Frequency);
                vibration.RemainingMilliseconds -= elapsedMilliseconds;
            }

            var vibrating = left > 0f || right > 0f;
            if (vibrating || _vibrating)
                GamePad.SetVibration(PlayerIndex, left, right);
            _vibrating = vibrating;
        }
    }
}
