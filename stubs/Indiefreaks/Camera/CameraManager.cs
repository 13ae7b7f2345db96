// Stand-in for the Indiefreaks Game Framework (IGF): the camera manager of the SunBurn scene.
using System;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering.Camera
{
    public interface ICameraManager : IManagerService
    {
        ICamera ActiveCamera { get; }

        void Submit(ICamera camera);
    }

    /// <summary>
    /// The submitted camera becomes the active one.
    /// </summary>
    public class CameraManager : ICameraManager
    {
        public CameraManager(IManagerServiceProvider sceneInterface)
        {
        }

        public ICamera ActiveCamera { get; private set; }

        public Type ManagerType
        {
            get { return typeof(ICameraManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public void Submit(ICamera camera)
        {
            ActiveCamera = camera;
        }

        public void Unload()
        {
        }

        public void Clear()
        {
            ActiveCamera = null;
        }
    }
}
