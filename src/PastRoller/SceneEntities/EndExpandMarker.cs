/*
 * End marker scored with MarkerConfig's expand points and margin, firing particle system 2, and
 * answered with the player's B button.
 */
using Indiefreaks.Xna.Input;
using SynapseGaming.LightingSystem.Editor;


namespace PastRoller.SceneEntities
{
	[EditorCreatedObject]
    public class EndExpandMarker : EndMarker
    {
		public EndExpandMarker() : base() 
		{
			PerfectPoints = MarkerConfig.ExpandPerfectPoints;
			AlmostPoints = MarkerConfig.ExpandAlmostPoints;
			Margin = MarkerConfig.ExpandMargin;
			_markerParticleTrigger.ParticleSystemIndex = 2;
		}

		public override Button GetInputButton()
		{
			return GameApplication.PlayerInput.Buttons.B;
		}
    }
}
