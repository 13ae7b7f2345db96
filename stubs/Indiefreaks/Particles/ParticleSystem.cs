// Stand-in for the Indiefreaks Game Framework (IGF): a particle system and its effect.
using ProjectMercury;
using ProjectMercury.Emitters;

namespace Indiefreaks.Xna.Rendering.Particles
{
    /// <summary>
    /// The effect is not loaded from effectPath, as nothing is drawn: it holds a single emitter.
    /// </summary>
    public class ParticleSystem
    {
        public ParticleSystem(string effectPath)
        {
            Effect = new ParticleEffect();
            Effect.Emitters.Add(new Emitter());
        }

        public ParticleEffect Effect { get; private set; }
    }
}
