/*
 * Turns an editor-placed mesh into collision data. The object is made static and hidden. When it
 * is submitted to the object manager, it reads each vertex of its renderable meshes, moves it into
 * world space and adds it to the FPCollisionManager as a collision coordinate.
 */
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using PastRoller.Managers;
using Indiefreaks.Xna.Core;
using Application = Indiefreaks.Xna.Core.Application;
using Microsoft.Xna.Framework;

namespace PastRoller.SceneEntities
{
    [EditorCreatedObject]
    public class LevelCollision : SceneObject
    {
        protected override void Init(string name, bool infinitebounds)
        {
            base.Init(name, infinitebounds);
            UpdateType = UpdateType.Static;
            Visibility = ObjectVisibility.HideAll;
            CollisionType = CollisionType.Static;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            // The object may be submitted to several managers; only the object manager's call adds
            // vertices.
            if (manager.ManagerType == typeof(IObjectManager))
            {
                foreach (RenderableMesh mesh in RenderableMeshes)
                {
                    VertexPositionNormalTextureBump[] meshVertices = new VertexPositionNormalTextureBump[mesh.VertexCount];
                    // The start offset is in bytes: with VertexBase 10 and a stride of 48, reading
                    // begins 480 bytes past VertexStreamOffset. VertexCount vertices are then read
                    // as VertexPositionNormalTextureBump.
                    mesh.VertexBuffer.GetData(mesh.VertexStreamOffset + mesh.VertexBase * mesh.VertexBuffer.VertexDeclaration.VertexStride, meshVertices, 0, mesh.VertexCount, mesh.VertexBuffer.VertexDeclaration.VertexStride);

                    foreach (VertexPositionNormalTextureBump vertex in meshVertices)
                    {
                        // In XNA's row-vector convention, MeshToObject * World applies the
                        // mesh-to-object transform first and World second.
                        Application.SunBurn.GetManager<FPCollisionManager>().AddCollisionCoord(Vector3.Transform(vertex.Position, mesh.MeshToObject * World));
                    }
                }
            }
        }
    }
}
