// Stand-in for SunBurn (SynapseGaming.LightingSystem.Core): the scene interface that keeps the
// managers by type and runs them each frame. Nothing 3D is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public interface IManagerServiceProvider
    {
    }

    public interface IManagerService
    {
        Type ManagerType { get; }
        int ManagerProcessOrder { get; set; }
        void Unload();
        void Clear();
    }

    public interface IUpdatableManager : IManagerService
    {
        void Update(GameTime gameTime);
    }

    public class SceneInterface : IManagerServiceProvider
    {
        private readonly List<IManagerService> _managers = new List<IManagerService>();

        public SceneInterface()
        {
            ActiveSceneInterface = this;
            Editor = new SceneEditor();
        }

        public static SceneInterface ActiveSceneInterface { get; private set; }

        public SceneEditor Editor { get; private set; }

        public IObjectManager ObjectManager
        {
            get { return GetManager<IObjectManager>(); }
        }

        public AudioManager AudioManager
        {
            get { return GetManager<AudioManager>(); }
        }

        public AvatarManager AvatarManager
        {
            get { return GetManager<AvatarManager>(); }
        }

        public PostProcessManager PostProcessManager
        {
            get { return GetManager<PostProcessManager>(); }
        }

        public void CreateDefaultManagers(RenderingSystemType renderingSystemType, bool createAllManagers)
        {
            // Both arguments are ignored, so each call adds the same four managers, unlike
            // SunBurn, where the rendering system type chooses the renderer.
            AddManager(new ObjectManager(this));
            AddManager(new AudioManager(this));
            AddManager(new AvatarManager(this));
            AddManager(new PostProcessManager(this));
        }

        public void AddManager(IManagerService manager)
        {
            _managers.Add(manager);
        }

        public void RemoveManager(IManagerService manager)
        {
            _managers.Remove(manager);
        }

        public T GetManager<T>() where T : class
        {
            return _managers.OfType<T>().FirstOrDefault();
        }

        public T GetManager<T>(bool required) where T : class
        {
            var manager = GetManager<T>();
            if (manager == null && required)
            {
                throw new InvalidOperationException("No manager of type " + typeof(T).Name + " is registered.");
            }
            return manager;
        }

        public void Update(GameTime gameTime)
        {
            foreach (var manager in _managers.OfType<IUpdatableManager>().OrderBy(m => m.ManagerProcessOrder).ToArray())
            {
                manager.Update(gameTime);
            }
        }

        /// <summary>
        /// The render pass: the object managers call RenderCustomPass on their visible scene objects.
        /// </summary>
        public void Render(GameTime gameTime)
        {
            foreach (var manager in _managers.OfType<Rendering.ObjectManager>().ToArray())
            {
                manager.Render(gameTime);
            }
        }

        public void Unload()
        {
            foreach (var manager in _managers.ToArray())
            {
                manager.Unload();
            }
        }

        public void Clear()
        {
            foreach (var manager in _managers.ToArray())
            {
                manager.Clear();
            }
        }
    }

    /// <summary>
    /// No editor is ever attached to the game.
    /// </summary>
    public class SceneEditor
    {
        public bool EditorAttached
        {
            get { return false; }
        }
    }

    public class AudioManager : IManagerService
    {
        public AudioManager(IManagerServiceProvider sceneInterface)
        {
        }

        public Type ManagerType => typeof(AudioManager);
        public int ManagerProcessOrder { get; set; }
        public void Unload() { }
        public void Clear() { }
    }

    public class AvatarManager : IManagerService
    {
        public AvatarManager(IManagerServiceProvider sceneInterface)
        {
        }

        public Type ManagerType => typeof(AvatarManager);
        public int ManagerProcessOrder { get; set; }
        public void Unload() { }
        public void Clear() { }
    }
}
