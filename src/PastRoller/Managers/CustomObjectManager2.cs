using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller.Managers
{
    /// <summary>
    /// The game's object manager: SunBurn's, which also finds submitted entities by name.
    /// </summary>
    public class CustomObjectManager2 : ObjectManager
    {
        private readonly List<SceneEntity> _entities = new List<SceneEntity>();

        public CustomObjectManager2(SceneInterface sceneInterface)
            : base(sceneInterface)
        {
        }

        public override void Submit(ISceneEntity entity)
        {
            base.Submit(entity);

            if (!_entities.Contains((SceneEntity)entity))
                _entities.Add((SceneEntity)entity);
        }

        public override void Remove(ISceneEntity entity)
        {
            _entities.Remove((SceneEntity)entity);

            base.Remove(entity);
        }

        /// <summary>
        /// The first submitted entity with this name, or null.
        /// </summary>
        public SceneEntity Find(string name)
        {
            return _entities.Find(entity => entity.Name == name);
        }
    }
}
