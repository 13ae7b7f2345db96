/*
 * Sets up an end marker for the shrink move: the constructor gives the base marker the shrink
 * scores, margin and particle system index 3, and the marker answers to the X button.
 */
using SynapseGaming.LightingSystem.Editor;
using Indiefreaks.Xna.Input;

namespace PastRoller.SceneEntities
{
    [EditorCreatedObject]
    public class EndShrinkMarker : EndMarker
    {
        public EndShrinkMarker()
            : base()
        {
            PerfectPoints = MarkerConfig.ShrinkPerfectPoints;
            AlmostPoints = MarkerConfig.ShrinkAlmostPoints;
            Margin = MarkerConfig.ShrinkMargin;
            _markerParticleTrigger.ParticleSystemIndex = 3;
        }

        public override Button GetInputButton()
        {
            return GameApplication.PlayerInput.Buttons.X;
        }
    }
}
