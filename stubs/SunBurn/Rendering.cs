// Stand-in for SunBurn (SynapseGaming.LightingSystem.Rendering): the rendering system type, the
// splash screen flag and the post-process manager, which does nothing with the processors added.
using System;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    public enum RenderingSystemType
    {
        Forward,
    }

    public static class SplashScreen
    {
        public static bool DisplayComplete { get; set; }
    }

    public class HighDynamicRangePostProcessor
    {
    }

    public class PostProcessManager : IManagerService
    {
        public PostProcessManager(IManagerServiceProvider sceneInterface)
        {
        }

        public Type ManagerType
        {
            get { return typeof(PostProcessManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public void AddPostProcessor(HighDynamicRangePostProcessor postProcessor)
        {
        }

        public void Unload()
        {
            Clear();
        }

        public void Clear()
        {
        }
    }
}
