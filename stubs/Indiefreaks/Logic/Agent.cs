// Stand-in for the Indiefreaks Game Framework (IGF): agents, the logic components of scene entities.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Logic
{
    /// <summary>
    /// A component of its scene entity: while Enabled, each update runs its behaviors' local commands.
    /// </summary>
    public abstract class Agent : BaseComponentManualSerialization<ISceneEntity>
    {
        private readonly List<Behavior> _behaviors = new List<Behavior>();

        public bool Enabled { get; set; }

        public void Add(Behavior behavior)
        {
            behavior.Agent = this;
            _behaviors.Add(behavior);
            behavior.Initialize();
        }

        public override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            if (!Enabled)
                return;

            for (int i = 0; i < _behaviors.Count; i++)
            {
                _behaviors[i].RunLocalCommands();
            }
        }
    }
}
