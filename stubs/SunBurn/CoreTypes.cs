// Stand-in for SunBurn (SynapseGaming.LightingSystem.Core): preferences, enums, the scene
// environment, the content repository and the bump-mapped vertex. Plain values only.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Core
{
    public enum DetailPreference
    {
        Low,
        Medium,
    }

    public enum SamplingPreference
    {
        Anisotropic,
    }

    public enum UpdateType
    {
        Static,
        PerFrame,
        Dynamic,
        Automatic,
        All,
    }

    [Flags]
    public enum ObjectVisibility
    {
        HideAll = 0,
        Rendered = 1,
        RenderShadowMap = 2,
        ReflectionMap = 4,
        RenderedAndCastShadows = Rendered | RenderShadowMap,
    }

    public interface ISystemPreferences
    {
    }

    public class SystemPreferences : ISystemPreferences
    {
        public DetailPreference EffectDetail { get; set; }
        public DetailPreference LightingDetail { get; set; }
        public DetailPreference PostProcessingDetail { get; set; }
        public DetailPreference ShadowDetail { get; set; }
        public int MaxAnisotropy { get; set; }
        public float ShadowQuality { get; set; }
        public SamplingPreference TextureSampling { get; set; }
    }

    /// <summary>
    /// Plugins need no loading here: the stand-ins are compiled in.
    /// </summary>
    public class SunBurnCoreSystem
    {
        public void ManuallyLoadPlugin<T>()
        {
        }
    }

    public interface ISceneState
    {
        GameTime GameTime { get; }
        Matrix View { get; }
        Matrix ViewProjection { get; }
    }

    /// <summary>
    /// Fog and high dynamic range settings of a level, loaded from XML content.
    /// </summary>
    public class SceneEnvironment
    {
        public float VisibleDistance { get; set; }
        public bool FogEnabled { get; set; }
        public Vector3 FogColor { get; set; }
        public float FogStartDistance { get; set; }
        public float FogEndDistance { get; set; }
        public bool DynamicRangeEnabled { get; set; }
        public float BloomAmount { get; set; }
        public float BloomThreshold { get; set; }
        public float ExposureAmount { get; set; }
        public float DynamicRangeTransitionMaxScale { get; set; }
        public float DynamicRangeTransitionMinScale { get; set; }
        public float DynamicRangeTransitionTime { get; set; }
        public float DynamicRangeSaturationAmount { get; set; }
        public float DynamicRangeDarkenAmount { get; set; }
        public float DynamicRangeCinematicAmount { get; set; }
    }

    /// <summary>
    /// A content package, loaded from XML content; it holds no engine resources here.
    /// </summary>
    public class ContentRepository : IDisposable
    {
        public void Dispose()
        {
        }

        public void Clear()
        {
        }
    }

    public struct VertexPositionNormalTextureBump : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public Vector3 Tangent;
        public Vector3 Binormal;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
            new VertexElement(44, VertexElementFormat.Vector3, VertexElementUsage.Binormal, 0));

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }
}
