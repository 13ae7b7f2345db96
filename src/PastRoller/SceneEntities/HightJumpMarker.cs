/*
 * A high-jump marker with its own perfect, almost and margin scoring values and particle system
 * index 4, triggered with the Y button.
 */
using Indiefreaks.Xna.Input;
using SynapseGaming.LightingSystem.Editor;

namespace PastRoller.SceneEntities
{
    [EditorCreatedObject]
    public class HightJumpMarker : Marker
    {
        public HightJumpMarker()
        {
            PerfectPoints = MarkerConfig.HightJumpPerfectPoints;
            AlmostPoints = MarkerConfig.HightJumpAlmostPoints;
            Margin = MarkerConfig.HightJumpMargin;
            _markerParticleTrigger.ParticleSystemIndex = 4;
        }

        public override Button GetInputButton()
        {
            return GameApplication.PlayerInput.Buttons.Y;
        }
    }
}
