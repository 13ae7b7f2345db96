// Stand-in for the Indiefreaks Game Framework (IGF): a player's buttons in this frame.
using XButtons = Microsoft.Xna.Framework.Input.Buttons;

namespace Indiefreaks.Xna.Input
{
    public struct InputButtons
    {
        private readonly XButtons _wasDown;
        private readonly XButtons _isDown;

        internal InputButtons(XButtons wasDown, XButtons isDown)
        {
            _wasDown = wasDown;
            _isDown = isDown;
        }

        public Button A { get { return Get(XButtons.A); } }

        public Button B { get { return Get(XButtons.B); } }

        public Button X { get { return Get(XButtons.X); } }

        public Button Y { get { return Get(XButtons.Y); } }

        public Button Start { get { return Get(XButtons.Start); } }

        public Button Back { get { return Get(XButtons.Back); } }

        public Button DpadUp { get { return Get(XButtons.DPadUp); } }

        public Button DpadDown { get { return Get(XButtons.DPadDown); } }

        public Button DpadLeft { get { return Get(XButtons.DPadLeft); } }

        public Button DpadRight { get { return Get(XButtons.DPadRight); } }

        public Button LeftShoulder { get { return Get(XButtons.LeftShoulder); } }

        public Button RightShoulder { get { return Get(XButtons.RightShoulder); } }

        public Button LeftStickClick { get { return Get(XButtons.LeftStick); } }

        public Button RightStickClick { get { return Get(XButtons.RightStick); } }

        private Button Get(XButtons button)
        {
            return new Button((_wasDown & button) != 0, (_isDown & button) != 0);
        }
    }
}
