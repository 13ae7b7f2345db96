using Indiefreaks.Xna.Input;
using SynapseGaming.LightingSystem.Editor;

namespace PastRoller.SceneEntities
{
    /// <summary>
    /// Start shrink level by pressing the X button when your character is at the StartShrink
    /// scene entity.
    /// A great time is +100 points. A good time is +50 points.
    /// </summary>
    [EditorCreatedObject]
    public class StartShrinkMarker : StartMarker
    {
        #region Constructor

        public StartShrinkMarker()
        {
            // Point values and margin override the StartMarker defaults; the particle index
            // selects which marker effect this entity fires.
            PerfectPoints = MarkerConfig.ShrinkPerfectPoints;
            AlmostPoints = MarkerConfig.ShrinkAlmostPoints;
            Margin = MarkerConfig.ShrinkMargin;
            PointsPerSecond = MarkerConfig.ShrinkPointsPerSecond;
            _markerParticleTrigger.ParticleSystemIndex = 3;
        }

        #endregion

        #region Overloaded methods

        /// <summary>
        /// The X button is the only press that scores on this marker.
        /// </summary>
        public override Button GetInputButton()
        {
            return GameApplication.PlayerInput.Buttons.X;
        }

        #endregion
    }
}
