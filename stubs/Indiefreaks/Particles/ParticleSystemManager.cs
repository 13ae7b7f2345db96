// Stand-in for the Indiefreaks Game Framework (IGF): the particle system manager (nothing is drawn).
using System;
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering.Particles
{
    /// <summary>
    /// Keeps the particle systems in submission order; ParticleTrigger.ParticleSystemIndex indexes them.
    /// </summary>
    public class ParticleSystemManager : IManagerService
    {
        internal readonly List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();

        public ParticleSystemManager(IManagerServiceProvider sceneInterface)
        {
        }

        public Type ManagerType
        {
            get { return typeof(ParticleSystemManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public void SubmitParticleSystem(ParticleSystem particleSystem)
        {
            ParticleSystems.Add(particleSystem);
        }

        public void Unload()
        {
        }

        public void Clear()
        {
            ParticleSystems.Clear();
        }
    }
}
