// Stand-in for the Indiefreaks Game Framework (IGF): a value moving linearly from start to end with the game time.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Indiefreaks.Xna.Core
{
    public sealed class Interpolator
    {
        private static readonly List<Interpolator> Interpolators = new List<Interpolator>();

        private readonly float _start;
        private readonly float _end;
        private readonly float _length;
        private readonly Action<Interpolator> _step;
        private readonly Action<Interpolator> _completed;
        private float _elapsed;

        private Interpolator(float start, float end, float length, Action<Interpolator> step, Action<Interpolator> completed)
        {
            _start = start;
            _end = end;
            _length = length;
            _step = step;
            _completed = completed;
            Value = start;
        }

        public float Value { get; private set; }

        public float Progress { get; private set; }

        public static Interpolator Create(float start, float end, float length, Action<Interpolator> step, Action<Interpolator> completed = null)
        {
            var interpolator = new Interpolator(start, end, length, step, completed);
            Interpolators.Add(interpolator);
            return interpolator;
        }

        internal static void Update(float elapsed)
        {
            foreach (var interpolator in Interpolators.ToArray())
            {
                interpolator._elapsed += elapsed;
                interpolator.Progress = interpolator._length > 0 ? Math.Min(1f, interpolator._elapsed / interpolator._length) : 1f;
                interpolator.Value = MathHelper.Lerp(interpolator._start, interpolator._end, interpolator.Progress);
                interpolator._step?.Invoke(interpolator);
                if (interpolator.Progress >= 1f)
                {
                    Interpolators.Remove(interpolator);
                    interpolator._completed?.Invoke(interpolator);
                }
            }
        }
    }
}
