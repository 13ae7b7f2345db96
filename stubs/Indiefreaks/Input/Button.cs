// Stand-in for the Indiefreaks Game Framework (IGF): the state of one button in this frame.
namespace Indiefreaks.Xna.Input
{
    public struct Button
    {
        private readonly bool _wasDown;
        private readonly bool _isDown;

        internal Button(bool wasDown, bool isDown)
        {
            _wasDown = wasDown;
            _isDown = isDown;
        }

        public bool IsDown
        {
            get { return _isDown; }
        }

        /// <summary>
        /// Went down in this frame.
        /// </summary>
        public bool IsPressed
        {
            get { return _isDown && !_wasDown; }
        }

        /// <summary>
        /// Went up in this frame.
        /// </summary>
        public bool IsReleased
        {
            get { return !_isDown && _wasDown; }
        }
    }
}
