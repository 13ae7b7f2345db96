/*
 * An editor-placed entity that, once submitted to the object manager, stores its world position as
 * the spawn point of the current game state, which must be a PlayGameState or the cast throws.
 */
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using Indiefreaks.Xna.Core;

namespace PastRoller.SceneEntities
{
    [EditorCreatedObject]
    public class SpawnPoint : SceneEntity
    {
        public SpawnPoint()
        {
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            if (manager.ManagerType == typeof (IObjectManager))
            {
                ((PlayGameState) Application.GameState).SpawnPoint = World.Translation;
            }
        }
    }
}
