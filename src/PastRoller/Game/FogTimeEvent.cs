/*
 * Animates the active camera's fog across a TimeEvent's window: each OnProcess sets fog on or off
 * and its color, and moves the start and end distances linearly from their From values to their To
 * values by the elapsed fraction of the window. The camera's scene environment is fetched on the
 * first OnProcess. The fog settings present at that moment are copied once into a static snapshot
 * that all instances share. Reset writes that snapshot back to the camera, but only after
 * OnProcess has run at least once.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using PastRoller.Managers;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using Application = Indiefreaks.Xna.Core.Application;

namespace PastRoller.Game
{
	public class FogTimeEvent : TimeEvent
	{
        private static SceneEnvironment _originalSceneEnvironment;

        private SceneEnvironment _sceneEnvironment;

	    public bool Enabled
	    {
            get; set;
	    }
        public Vector3 Color
	    {
            get; set;
	    }
        public float FromStartDistance
	    {
            get; set;
	    }
        public float FromEndDistance
	    {
            get; set;
	    }
        public float ToStartDistance
	    {
            get; set;
	    }
        public float ToEndDistance
	    {
            get; set;
	    }

        public FogTimeEvent(float startTime, float endTime, bool enabled, Vector3 color, float fromStartDistance, float fromEndDistance, float toStartDistance, float toEndDistance) : base(startTime, endTime)
        {
            Enabled = enabled;
            // Color arrives as 0–255 channels and is stored as 0–1, so (255, 51, 0) becomes (1,
            // 0.2, 0).
            Color = color / 255f;
            FromStartDistance = fromStartDistance;
            FromEndDistance = fromEndDistance;
            ToStartDistance = toStartDistance;
            ToEndDistance = toEndDistance;
        }

        public override void OnProcess(GameTime gameTime)
        {
            if (_sceneEnvironment == null)
            {
                // Store environment after it has been set
                _sceneEnvironment = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneEnvironment;
            }

            if (_originalSceneEnvironment == null)
            {
                // The four fog fields are copied into a new object instead of keeping the
                // reference, because _sceneEnvironment is edited in place below and would
                // otherwise change the snapshot too.
                _originalSceneEnvironment = new SceneEnvironment
                                                {
                                                    FogEnabled = _sceneEnvironment.FogEnabled,
                                                    FogColor = _sceneEnvironment.FogColor,
                                                    FogStartDistance = _sceneEnvironment.FogStartDistance,
                                                    FogEndDistance = _sceneEnvironment.FogEndDistance
                                                };
            }

            // Example: StartTime 10, EndTime 14 and game time 11 s give a ratio of 0.25, so with
            // FromStartDistance 100 and ToStartDistance 200 the fog starts at 125. The ratio is
            // not clamped to 0–1.
            var elapsedTime = (float)gameTime.TotalGameTime.TotalSeconds - StartTime;
            var totalTime = EndTime - StartTime;
            var ratio = elapsedTime/totalTime;

            _sceneEnvironment.FogEnabled = Enabled;
            _sceneEnvironment.FogColor = Color;
            _sceneEnvironment.FogStartDistance = FromStartDistance + (ToStartDistance - FromStartDistance) * ratio;
            _sceneEnvironment.FogEndDistance = FromEndDistance + (ToEndDistance - FromEndDistance) * ratio;

            Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneEnvironment = _sceneEnvironment;
        }

        public override void Reset()
		{
			base.Reset();

            if (_originalSceneEnvironment != null && _sceneEnvironment != null)
            {
                _sceneEnvironment.FogEnabled = _originalSceneEnvironment.FogEnabled;
                _sceneEnvironment.FogColor = _originalSceneEnvironment.FogColor;
                _sceneEnvironment.FogStartDistance = _originalSceneEnvironment.FogStartDistance;
                _sceneEnvironment.FogEndDistance = _originalSceneEnvironment.FogEndDistance;

                Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneEnvironment = _sceneEnvironment;
            }
        }
	}
}
