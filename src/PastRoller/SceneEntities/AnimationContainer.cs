/*
 * Defines an editor-placeable scene object for animated models. It updates every frame and renders
 * into the main, shadow and reflection passes. It gains an sgMotion animation component when it is
 * handed to the object manager. Its bounds come from its first mesh's sphere, scaled by a
 * multiplier that defaults to 50, can be edited, recomputes the bounds when set, and is saved and
 * loaded with the object.
 */
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using sgMotionPlugin;

namespace PastRoller.SceneEntities
{
    [EditorCreatedObject]
    public class AnimationContainer : SceneObject
    {
        private float _boudingBoxMultiplier;

        public AnimationContainer()
        {
            _boudingBoxMultiplier = 50;
            UpdateType = UpdateType.PerFrame;
            Visibility = ObjectVisibility.Rendered | ObjectVisibility.RenderShadowMap | ObjectVisibility.ReflectionMap;
            StaticLightingType = StaticLightingType.SceneLit;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            // The check compares against the interface type itself, so only a manager whose
            // ManagerType is exactly IObjectManager adds the component.
            if (manager.ManagerType == typeof(IObjectManager))
            {
                Components.Add(new sgMotionAnimationComponent());
            }
        }

        protected override void CalculateObjectBounds(ref BoundingBox objectboundingbox, ref BoundingSphere objectboundingsphere)
        {
            // With no renderable meshes, the passed-in box and sphere are left unchanged.
            if (RenderableMeshes.Count > 0)
            {
                var sphere = RenderableMeshes[0].MeshBoundingSphere;
                // Example: a mesh sphere of radius 2 with the default multiplier of 50 gives
                // radius 100, and CreateFromSphere then yields a box 200 units wide around the
                // same center.
                sphere.Radius = sphere.Radius*_boudingBoxMultiplier;
                objectboundingbox = BoundingBox.CreateFromSphere(sphere);
                objectboundingsphere = new BoundingSphere(sphere.Center, sphere.Radius);
            }
        }

        [EditorProperty(true, Description = "Bouding box multiplier", ToolTipText = "Set a bouding box multiplier")]
        public float BoundingBoxMultiplier
        {
            get { return _boudingBoxMultiplier; }
            set
            {
                _boudingBoxMultiplier = value;
                CalculateBounds();
            }
        }

        public override void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SetObjectData(info, context);

            // Reads the same key that GetObjectData writes, so the multiplier round-trips through
            // serialization.
            SerializationHelper.DeserializeField(ref _boudingBoxMultiplier, info, "BoundingBoxMultiplier", true);
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("BoundingBoxMultiplier", _boudingBoxMultiplier);
        }
    }
}
