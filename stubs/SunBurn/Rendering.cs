// Stand-in for SunBurn (SynapseGaming.LightingSystem.Rendering): the rendering system type, the
// splash screen flag and the post-process manager, which only keeps the processors added.
using System;
using System.Collections.Generic;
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
        private readonly List<HighDynamicRangePostProcessor> _postProcessors = new List<HighDynamicRangePostProcessor>();

        public PostProcessManager(IManagerServiceProvider sceneInterface)
        {
            OwnerSceneInterface = sceneInterface;
        }

        public Type ManagerType
        {
            get { return typeof(PostProcessManager); }
        }

        public IManagerServiceProvider OwnerSceneInterface { get; private set; }

        public int ManagerProcessOrder { get; set; }

        public void AddPostProcessor(HighDynamicRangePostProcessor postProcessor)
        {
            _postProcessors.Add(postProcessor);
        }

        public void Unload()
        {
            Clear();
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void Clear()
        {
            _postProcessors.Clear();
        }
    }
}
