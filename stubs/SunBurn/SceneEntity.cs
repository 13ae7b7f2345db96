// Stand-in for SunBurn (SynapseGaming.LightingSystem.Rendering): scene entities and scene objects
// with their world transform, bounds, components and renderable meshes. Nothing is drawn.
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;

namespace SynapseGaming.LightingSystem.Rendering
{
    public class SceneEntity : ISceneEntity
    {
        public SceneEntity()
        {
            World = Matrix.Identity;
            Visibility = ObjectVisibility.RenderedAndCastShadows;
            Components = new ComponentCollection(this);
        }

        public string Name { get; set; }

        public Matrix World { get; set; }

        public UpdateType UpdateType { get; set; }

        public ObjectVisibility Visibility { get; set; }

        public ComponentCollection Components { get; private set; }

        internal BoundingBox ObjectBoundingBox { get; set; }

        public BoundingSphere ObjectBoundingSphere { get; internal set; }

        public BoundingBox WorldBoundingBox
        {
            get
            {
                var corners = ObjectBoundingBox.GetCorners();
                var world = World;
                Vector3.Transform(corners, ref world, corners);
                return BoundingBox.CreateFromPoints(corners);
            }
        }

        public BoundingSphere WorldBoundingSphere
        {
            get { return ObjectBoundingSphere.Transform(World); }
        }

        public virtual void OnSubmittedToManager(IManagerService manager)
        {
        }

        public virtual void OnRemovedFromManager(IManagerService manager)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    public class SceneObject : SceneEntity
    {
        public SceneObject()
        {
            RenderableMeshes = new List<RenderableMesh>();
            Init(string.Empty, false);
        }

        public CollisionType CollisionType { get; set; }

        public StaticLightingType StaticLightingType { get; set; }

        public List<RenderableMesh> RenderableMeshes { get; private set; }

        /// <summary>
        /// Nothing is culled here, so infinite bounds change nothing.
        /// </summary>
        protected virtual void Init(string name, bool infinitebounds)
        {
            Name = name;
        }

        /// <summary>
        /// Adds one renderable mesh per mesh part; the mesh's effect is replaced by a holder of named
        /// parameter values.
        /// </summary>
        public void AddModelMesh(ModelMesh mesh, Effect effect)
        {
            var meshToObject = Matrix.Identity;
            for (var bone = mesh.ParentBone; bone != null; bone = bone.Parent)
            {
                meshToObject *= bone.Transform;
            }

            foreach (var part in mesh.MeshParts)
            {
                // The effect argument is ignored and each part gets its own new MeshEffect, unlike
                // SunBurn, which uses the effect passed in for the mesh's parts.
                RenderableMeshes.Add(new RenderableMesh
                {
                    VertexBuffer = part.VertexBuffer,
                    VertexBase = part.VertexOffset,
                    VertexCount = part.NumVertices,
                    StartIndex = part.StartIndex,
                    IndexBuffer = part.IndexBuffer,
                    PrimitiveCount = part.PrimitiveCount,
                    MeshToObject = meshToObject,
                    MeshBoundingSphere = mesh.BoundingSphere.Transform(meshToObject),
                    Effect = new MeshEffect(),
                });
            }
            CalculateBounds();
        }

        public void CalculateBounds()
        {
            var box = ObjectBoundingBox;
            var sphere = ObjectBoundingSphere;
            CalculateObjectBounds(ref box, ref sphere);
            ObjectBoundingBox = box;
            ObjectBoundingSphere = sphere;
        }

        /// <summary>
        /// The object bounds enclose every mesh's bounding sphere; with no meshes they are left as
        /// they are.
        /// </summary>
        protected virtual void CalculateObjectBounds(ref BoundingBox objectboundingbox, ref BoundingSphere objectboundingsphere)
        {
            if (RenderableMeshes.Count > 0)
            {
                var sphere = RenderableMeshes[0].MeshBoundingSphere;
                foreach (var renderableMesh in RenderableMeshes)
                {
                    sphere = BoundingSphere.CreateMerged(sphere, renderableMesh.MeshBoundingSphere);
                }
                objectboundingsphere = sphere;
                objectboundingbox = BoundingBox.CreateFromSphere(sphere);
            }
        }

        public virtual void RenderCustomPass(ISceneState scenestate)
        {
        }
    }

    public class RenderableMesh
    {
        public VertexBuffer VertexBuffer { get; set; }
        public int VertexStreamOffset { get; set; }
        public int VertexBase { get; set; }
        public int VertexCount { get; set; }
        public int StartIndex { get; set; }
        public IndexBuffer IndexBuffer { get; set; }
        public int PrimitiveCount { get; set; }
        public Matrix MeshToObject { get; set; }
        public BoundingSphere MeshBoundingSphere { get; set; }
        public MeshEffect Effect { get; set; }
    }

    /// <summary>
    /// A mesh effect whose named parameters take values and keep none (MonoGame's Effect needs
    /// compiled shader bytecode).
    /// </summary>
    public class MeshEffect
    {
        public MeshEffect()
        {
            Parameters = new MeshEffectParameterCollection();
        }

        public MeshEffectParameterCollection Parameters { get; private set; }
    }

    public class MeshEffectParameterCollection
    {
        public MeshEffectParameter this[string name]
        {
            // A name that no parameter has still gives a fresh parameter here, unlike XNA's
            // EffectParameterCollection, which returns null for an unknown name.
            get { return new MeshEffectParameter(); }
        }
    }

    public class MeshEffectParameter
    {
        public void SetValue(Texture2D value)
        {
        }
    }
}
