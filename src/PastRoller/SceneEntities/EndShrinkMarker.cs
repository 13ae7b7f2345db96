using SynapseGaming.LightingSystem.Editor;
using Indiefreaks.Xna.Input;

namespace PastRoller.SceneEntities
{
    /// <summary>
    /// End marker for the shrink move, triggered with the X button.
    /// </summary>
    [EditorCreatedObject]
    public class EndShrinkMarker : EndMarker
    {
        public EndShrinkMarker()
            : base()
        {
            // Same point values and margin as the ShrinkPerfectPoints, ShrinkAlmostPoints and
            // ShrinkMargin entries in MarkerConfig, but typed here separately, so changing one
            // does not change the other.
            PerfectPoints = 100;
            AlmostPoints = 50;
            Margin = 0.7f;
            _markerParticleTrigger.ParticleSystemIndex = 3;
        }

        public override Button GetInputButton()
        {
            return GameApplication.PlayerInput.Buttons.X;
        }
    }
}
