// Stand-in for the Indiefreaks Game Framework (IGF): the camera manager of the SunBurn scene.
using System;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering.Camera
{
    public interface ICameraManager : IUpdatableManager
    {
        ICamera ActiveCamera { get; }

        void Submit(ICamera camera);
    }

    /// <summary>
    /// The submitted camera becomes the active one; a chase camera is moved each update.
    /// </summary>
    public class CameraManager : ICameraManager
    {
        private readonly IManagerServiceProvider _sceneInterface;

        public CameraManager(IManagerServiceProvider sceneInterface)
        {
            _sceneInterface = sceneInterface;
        }

        public ICamera ActiveCamera { get; private set; }

        public Type ManagerType
        {
            get { return typeof(ICameraManager); }
        }

        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return _sceneInterface; }
        }

        public int ManagerProcessOrder { get; set; }

        public void Submit(ICamera camera)
        {
            ActiveCamera = camera;
        }

        public void Update(GameTime gameTime)
        {
            (ActiveCamera as ChaseCamera3D)?.Follow();
        }

        public void Unload()
        {
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void Clear()
        {
            ActiveCamera = null;
        }
    }
}
