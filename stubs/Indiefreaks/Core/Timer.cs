// Stand-in for the Indiefreaks Game Framework (IGF): timers that tick with the game time.
using System;
using System.Collections.Generic;

namespace Indiefreaks.Xna.Core
{
    public sealed class Timer
    {
        private static readonly List<Timer> Timers = new List<Timer>();

        private readonly float _seconds;
        private readonly bool _repeat;
        private readonly Action<Timer> _tick;
        private float _elapsed;
        private bool _stopped;

        private Timer(float seconds, bool repeat, Action<Timer> tick)
        {
            _seconds = seconds;
            _repeat = repeat;
            _tick = tick;
        }

        public static Timer Create(float seconds, bool repeat, Action<Timer> tick)
        {
            var timer = new Timer(seconds, repeat, tick);
            Timers.Add(timer);
            return timer;
        }

        public void Stop()
        {
            _stopped = true;
        }

        internal static void Update(float elapsed)
        {
            foreach (var timer in Timers.ToArray())
            {
                if (timer._stopped)
                    continue;
                timer._elapsed += elapsed;
                if (timer._elapsed < timer._seconds)
                    continue;
                timer._elapsed -= timer._seconds;
                timer._stopped = !timer._repeat;
                timer._tick(timer);
            }
            Timers.RemoveAll(timer => timer._stopped);
        }
    }
}
