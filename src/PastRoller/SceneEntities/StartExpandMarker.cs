/*
 * A start marker for the expand move: it takes its scoring values from the expand entries of
 * MarkerConfig, uses the B button as its input and uses particle system index 2 for its effect.
 */
using Indiefreaks.Xna.Input;
using SynapseGaming.LightingSystem.Editor;

namespace PastRoller.SceneEntities
{
    [EditorCreatedObject]
    public class StartExpandMarker : StartMarker
    {
        public StartExpandMarker()
            : base()
        {
            PerfectPoints = MarkerConfig.ExpandPerfectPoints;
            AlmostPoints = MarkerConfig.ExpandAlmostPoints;
            Margin = MarkerConfig.ExpandMargin;
            PointsPerSecond = MarkerConfig.ExpandPointsPerSecond;
            _markerParticleTrigger.ParticleSystemIndex = 2;
        }

        public override Button GetInputButton()
        {
            return GameApplication.PlayerInput.Buttons.B;
        }
    }
}
