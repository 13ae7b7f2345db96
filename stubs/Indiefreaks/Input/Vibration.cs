// Stand-in for the Indiefreaks Game Framework (IGF): a pulse of one gamepad motor.
namespace Indiefreaks.Xna.Input
{
    public class Vibration
    {
        internal readonly Motor Side;
        internal readonly float Frequency;
        internal float RemainingMilliseconds;

        public Vibration(Motor motor, float frequency, float duration)
        {
            Side = motor;
            Frequency = frequency;
            RemainingMilliseconds = duration;
        }

        public enum Motor
        {
            Left,
            Right
        }
    }
}
