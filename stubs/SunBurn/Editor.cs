// Stand-in for SunBurn (SynapseGaming.LightingSystem.Editor, .Collision, .Lights, .Serialization):
// the editor attributes, the collision and static lighting kinds, and field deserialization.
using System;
using System.Runtime.Serialization;

namespace SynapseGaming.LightingSystem.Editor
{
    public enum ControlType
    {
        DropDownList,
        ColorPicker,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EditorCreatedObjectAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EditorPropertyAttribute : Attribute
    {
        public EditorPropertyAttribute(bool visible)
        {
        }

        public string Description { get; set; }
        public string ToolTipText { get; set; }
        public ControlType ControlType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EditorNumberPadOptionsAttribute : Attribute
    {
        public EditorNumberPadOptionsAttribute(int decimals, float minimum, float maximum, float step)
        {
        }
    }
}

namespace SynapseGaming.LightingSystem.Collision
{
    public enum CollisionType
    {
        None,
        Static,
    }
}

namespace SynapseGaming.LightingSystem.Lights
{
    public enum StaticLightingType
    {
        SceneLit,
        Cast,
    }
}

namespace SynapseGaming.LightingSystem.Serialization
{
    public static class SerializationHelper
    {
        /// <summary>
        /// Sets the field from the key's value; a missing key leaves the field as it is (every call
        /// passes optional true).
        /// </summary>
        public static void DeserializeField<T>(ref T field, SerializationInfo info, string key, bool optional)
        {
            foreach (var entry in info)
            {
                if (entry.Name == key)
                {
                    field = (T) info.GetValue(key, typeof(T));
                    return;
                }
            }
        }
    }
}
