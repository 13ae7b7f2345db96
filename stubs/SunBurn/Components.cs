// Stand-in for SunBurn (SynapseGaming.LightingSystem.Components): scene entity components and the
// collection that attaches them to their entity. The object manager updates them each frame.
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Components
{
    public abstract class BaseComponentManualSerialization<T> where T : class
    {
        public T ParentObject { get; internal set; }

        public virtual void OnInitialize()
        {
        }

        public virtual void OnAddedToParentObject()
        {
        }

        public virtual void OnRemovedFromParentObject()
        {
        }

        public virtual void OnUpdate(GameTime gameTime)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    public class ComponentCollection : Collection<BaseComponentManualSerialization<ISceneEntity>>
    {
        private readonly ISceneEntity _owner;

        internal ComponentCollection(ISceneEntity owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, BaseComponentManualSerialization<ISceneEntity> item)
        {
            base.InsertItem(index, item);
            item.ParentObject = _owner;
            item.OnInitialize();
            item.OnAddedToParentObject();
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.OnRemovedFromParentObject();
            item.ParentObject = null;
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }
    }
}
