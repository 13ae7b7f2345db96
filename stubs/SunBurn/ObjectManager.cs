// Stand-in for SunBurn (SynapseGaming.LightingSystem.Rendering): the object manager. It keeps the
// submitted entities, updates them and their components each frame and, in the render pass, calls
// RenderCustomPass on the visible scene objects. Nothing 3D is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    public interface ISceneEntity
    {
        Matrix World { get; }
        BoundingBox WorldBoundingBox { get; }
    }

    public interface IObjectManager : IUpdatableManager
    {
        void Submit(ISceneEntity entity);
        void Move(ISceneEntity entity);
        void Remove(ISceneEntity entity);
    }

    public class ObjectManager : IObjectManager
    {
        protected readonly List<SceneEntity> _entities = new List<SceneEntity>();

        public ObjectManager(IManagerServiceProvider sceneInterface)
        {
        }

        public Type ManagerType
        {
            get { return typeof(IObjectManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public virtual void Submit(ISceneEntity entity)
        {
            var sceneEntity = (SceneEntity) entity;
            if (!_entities.Contains(sceneEntity))
            {
                _entities.Add(sceneEntity);
                sceneEntity.OnSubmittedToManager(this);
            }
        }

        /// <summary>
        /// There is no spatial index to refresh: world bounds follow World directly.
        /// </summary>
        public virtual void Move(ISceneEntity entity)
        {
        }

        public virtual void Remove(ISceneEntity entity)
        {
            var sceneEntity = (SceneEntity) entity;
            if (_entities.Remove(sceneEntity))
            {
                sceneEntity.OnRemovedFromManager(this);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            foreach (var entity in _entities.ToArray())
            {
                entity.Update(gameTime);
                foreach (var component in entity.Components.ToArray())
                {
                    component.OnUpdate(gameTime);
                }
            }
        }

        public void Render(GameTime gameTime)
        {
            var state = new SceneState(gameTime);
            foreach (var sceneObject in _entities.OfType<SceneObject>().ToArray())
            {
                if ((sceneObject.Visibility & ObjectVisibility.Rendered) != 0)
                {
                    sceneObject.RenderCustomPass(state);
                }
            }
        }

        public void Unload()
        {
            Clear();
        }

        public virtual void Clear()
        {
            foreach (var entity in _entities.ToArray())
            {
                Remove(entity);
            }
        }

        private class SceneState : ISceneState
        {
            public SceneState(GameTime gameTime)
            {
                GameTime = gameTime;
            }

            public GameTime GameTime { get; private set; }

            /// <summary>
            /// View and ViewProjection are always the identity in this stub, where SunBurn's scene
            /// state carries the camera's matrices for the frame.
            /// </summary>
            public Matrix View
            {
                get { return Matrix.Identity; }
            }

            public Matrix ViewProjection
            {
                get { return Matrix.Identity; }
            }
        }
    }
}
