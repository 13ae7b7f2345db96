// Stand-in for ProjectMercury (particle effects): plain holders of the values the game sets.
// Nothing is simulated or drawn.
using System.Collections.Generic;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    public struct Range
    {
        public float Min;
        public float Max;

        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }

    public struct ColourRange
    {
        public Range Red;
        public Range Green;
        public Range Blue;
    }

    public class ParticleEffect
    {
        public ParticleEffect()
        {
            Emitters = new List<AbstractEmitter>();
        }

        public List<AbstractEmitter> Emitters { get; private set; }

        public float BoundingRadius { get; set; }
    }
}

namespace ProjectMercury.Emitters
{
    public abstract class AbstractEmitter
    {
        public ColourRange ReleaseColour { get; set; }
    }

    /// <summary>
    /// The one plain kind of emitter (IGF's particle system adds one to each effect).
    /// </summary>
    public class Emitter : AbstractEmitter
    {
    }
}
