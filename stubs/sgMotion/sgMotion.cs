// Stand-in for sgMotion (the SunBurn skinned-animation plugin): the plugin type and the animation
// component the game adds to its animated scene objects. It keeps the animation asked for; nothing
// is animated.
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

namespace sgMotionPlugin
{
    public class sgMotionPlugin
    {
    }

    public class sgMotionAnimationComponent : BaseComponentManualSerialization<ISceneEntity>
    {
        public string AnimationName { get; private set; }

        public bool Loop { get; private set; }

        public void PlayAnimation(string animationName, bool loop)
        {
            AnimationName = animationName;
            Loop = loop;
        }
    }
}
