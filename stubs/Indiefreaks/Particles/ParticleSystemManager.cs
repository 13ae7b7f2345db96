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
        private readonly IManagerServiceProvider _sceneInterface;
        internal readonly List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();

        public ParticleSystemManager(IManagerServiceProvider sceneInterface)
        {
            _sceneInterface = sceneInterface;
        }

        public Type ManagerType
        {
            get { return typeof(ParticleSystemManager); }
        }

        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return _sceneInterface; }
        }

        public int ManagerProcessOrder { get; set; }

        public void SubmitParticleSystem(ParticleSystem particleSystem)
        {
            ParticleSystems.Add(particleSystem);
        }

        public void Unload()
        {
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void Clear()
        {
            ParticleSystems.Clear();
        }
    }
}
