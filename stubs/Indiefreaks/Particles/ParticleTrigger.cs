// Stand-in for the Indiefreaks Game Framework (IGF): a scene entity that emits from a particle system.
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Rendering.Particles
{
    public class ParticleTrigger : SceneEntity
    {
        public int ParticlesPerSecond { get; set; }

        public int ParticleSystemIndex { get; set; }

        /// <summary>
        /// The system at ParticleSystemIndex in the active scene's ParticleSystemManager, or null.
        /// </summary>
        public ParticleSystem ParticleSystem
        {
            get
            {
                var systems = SceneInterface.ActiveSceneInterface.GetManager<ParticleSystemManager>().ParticleSystems;
                return ParticleSystemIndex < systems.Count ? systems[ParticleSystemIndex] : null;
            }
        }
    }
}
