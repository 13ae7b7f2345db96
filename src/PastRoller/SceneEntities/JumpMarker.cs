/*
 * Sets up a marker for a straight-up jump by replacing the base scoring values with the jump
 * points and margin from MarkerConfig and selecting particle system 1. The marker is answered by
 * the A button.
 */
using PastRollerSharedContent;
using PastRoller.Components.Sunburn;

using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller.SceneEntities
{
    /// <summary>
    /// A marker like a directional jump but it performs a vertical jump.
    /// </summary>
    [EditorCreatedObject()]
    public class JumpMarker : Marker
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public JumpMarker()
        {
            // Default value
            PerfectPoints = MarkerConfig.JumpPerfectPoints;
            AlmostPoints = MarkerConfig.JumpAlmostPoints;
            Margin = MarkerConfig.JumpMargin;
            // Particle
            _markerParticleTrigger.ParticleSystemIndex = 1;
        }

        /// <summary>
        /// The A button is read from the shared GameApplication.PlayerInput on each call, so a
        /// change to that input is picked up without rebuilding the marker.
        /// </summary>
        public override Button GetInputButton()
        {
            return GameApplication.PlayerInput.Buttons.A;
        }
    }
}
