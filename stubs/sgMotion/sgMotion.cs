// Stand-in for sgMotion (the SunBurn skinned-animation plugin): the plugin type and the animation
// component the game adds to its animated scene objects. Nothing is animated.
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

namespace sgMotionPlugin
{
    public class sgMotionPlugin
    {
    }

    public class sgMotionAnimationComponent : BaseComponentManualSerialization<ISceneEntity>
    {
        public void PlayAnimation(string animationName, bool loop)
        {
        }
    }
}
