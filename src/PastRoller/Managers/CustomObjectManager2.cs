using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller.Managers
{
    /// <summary>
    /// The game's object manager: SunBurn's, which also finds submitted entities by name.
    /// </summary>
    public class CustomObjectManager2 : ObjectManager
    {
        public CustomObjectManager2(SceneInterface sceneInterface)
            : base(sceneInterface)
        {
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
