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
    /// Holds the values set; nothing moves it.
    /// </summary>
    public class ChaseCamera3D : Camera3D
    {
        public ChaseCamera3D(float aspectRatio)
        {
        }

        public float Stiffness { get; set; }

        public ISceneEntity TargetEntity { get; set; }

        public Vector3 DesiredPositionOffset { get; } = new Vector3(0f, 2f, 15f);

        public Vector3 TargetPositionOffset { get; } = Vector3.Zero;

        public Vector3 ChaseCoords { get; set; }
    }
}
