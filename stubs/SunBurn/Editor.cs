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
        /// Leaves the field as it is: no scene file is read, so nothing calls SetObjectData.
        /// </summary>
        public static void DeserializeField<T>(ref T field, SerializationInfo info, string key, bool optional)
        {
        }
    }
}
