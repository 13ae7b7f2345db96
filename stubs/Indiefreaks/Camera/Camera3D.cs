// Stand-in for the Indiefreaks Game Framework (IGF): cameras, holding their values (nothing is drawn).
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Rendering.Camera
{
    public interface ICamera
    {
        SceneEnvironment SceneEnvironment { get; set; }
    }

    public class Camera3D : ICamera
    {
        public SceneEnvironment SceneEnvironment { get; set; }

        public float FarPlaneDistance { get; set; }

        public Vector3 Position { get; set; }

        public Vector3 TargetPosition { get; set; }
    }

    /// <summary>
    /// Follows its target's translation plus the offsets, on the axes ChaseCoords leaves at 1.
    /// </summary>
    public class ChaseCamera3D : Camera3D
    {
        public ChaseCamera3D(float aspectRatio)
        {
        }

        public float Stiffness { get; set; } = 1800f;

        public ISceneEntity TargetEntity { get; set; }

        public Vector3 DesiredPositionOffset { get; } = new Vector3(0f, 2f, 15f);

        public Vector3 TargetPositionOffset { get; } = Vector3.Zero;

        public Vector3 ChaseCoords { get; set; } = Vector3.One;

        internal void Follow()
        {
            if (TargetEntity == null)
                return;

            Vector3 target = TargetEntity.World.Translation;
            Position += (target + DesiredPositionOffset - Position) * ChaseCoords;
            TargetPosition += (target + TargetPositionOffset - TargetPosition) * ChaseCoords;
        }
    }
}
