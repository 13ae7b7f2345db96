/*
 * Blends the active camera's HDR and bloom settings over a timed event. Between StartTime and
 * EndTime, each OnProcess call moves every float setting linearly from its From value to its To
 * value and writes the result back to the active camera. The first call of any instance copies the
 * camera's current settings into a snapshot shared by all instances. Reset writes that snapshot
 * back, undoing the blend. An instance must run OnProcess at least once before its Reset has
 * anything to restore.
 */
using PastRoller.Managers;
using SynapseGaming.LightingSystem.Core;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;

namespace PastRoller.Game
{
    public class HDRTimeEvent : TimeEvent
    {
        #region Static fields

        /// <summary>
        /// Shared by every HDRTimeEvent and filled once, by whichever instance processes first,
        /// with a copy of the camera's settings at that moment. Nothing in this class sets it back
        /// to null, so every later Reset returns to that same first snapshot.
        /// </summary>
        private static SceneEnvironment _originalSceneEnvironment;

        #endregion

        #region Fields

        /// <summary>
        /// The active camera's SceneEnvironment, fetched on this instance's first OnProcess. Later
        /// calls keep using this object even if the active camera changes, and Reset does nothing
        /// while it is still null.
        /// </summary>
        private SceneEnvironment _sceneEnvironment;

        #endregion

        #region Properties

        /// <summary>
        /// Written straight to DynamicRangeEnabled on each OnProcess; unlike the float settings, it
        /// is not blended.
        /// </summary>
        public bool Enabled {get; set; }

        public float FromBloomAmount {get; set; }

        public float FromBloomThreshold {get; set; }

        public float FromExposureAmount {get; set; }

        public float FromHDRTransitionMax {get; set; }

        public float FromHDRTransitionMin {get; set; }

        public float FromTransitionTime {get; set; }

        public float FromSaturationAmount {get; set; }

        public float FromDarkenAmount {get; set; }

        public float FromCinematicAmount {get; set; }

        public float ToBloomAmount {get; set; }

        public float ToBloomThreshold {get; set; }

        public float ToExposureAmount {get; set; }

        public float ToHDRTransitionMax {get; set; }

        public float ToHDRTransitionMin {get; set; }

        public float ToTransitionTime {get; set; }

        public float ToSaturationAmount {get; set; }

        public float ToDarkenAmount {get; set; }

        public float ToCinematicAmount {get; set; }


        #endregion

        #region Constructors

        /// <summary>
        /// Each From/To pair gives one setting's value at StartTime and at EndTime. OnProcess
        /// compares startTime and endTime with total game time in seconds.
        /// </summary>
        public HDRTimeEvent(
            float startTime, 
            float endTime, 
            bool enabled, 
            float fromBloomAmount, 
            float fromBloomThreshold, 
            float fromExposureAmount, 
            float fromHDRTransitionMax, 
            float fromHDRTransitionMin, 
            float fromTransitionTime,
            float fromSaturationAmount,
            float fromDarkenAmount,
            float fromCinematicAmount,
            float toBloomAmount, 
            float toBloomThreshold, 
            float toExposureAmount, 
            float toHDRTransitionMax, 
            float toHDRTransitionMin, 
            float toTransitionTime,
            float toSaturationAmount,
            float toDarkenAmount,
            float toCinematicAmount)
            : base(startTime, endTime)
        {
            Enabled = enabled;
            FromBloomAmount = fromBloomAmount;
            FromBloomThreshold = fromBloomThreshold;
            FromExposureAmount = fromExposureAmount;
            FromHDRTransitionMax = fromHDRTransitionMax;
            FromHDRTransitionMin = fromHDRTransitionMin;
            FromTransitionTime = fromTransitionTime;
            FromSaturationAmount = fromSaturationAmount;
            FromDarkenAmount = fromDarkenAmount;
            FromCinematicAmount = fromCinematicAmount;
            ToBloomAmount = toBloomAmount;
            ToBloomThreshold = toBloomThreshold;
            ToExposureAmount = toExposureAmount;
            ToHDRTransitionMax = toHDRTransitionMax;
            ToHDRTransitionMin = toHDRTransitionMin;
            ToTransitionTime = toTransitionTime;
            ToSaturationAmount = toSaturationAmount;
            ToDarkenAmount = toDarkenAmount;
            ToCinematicAmount = toCinematicAmount;
        }

        #endregion

        #region Methods

        public override void OnProcess(GameTime gameTime)
        {
            if (_sceneEnvironment == null)
            {
                _sceneEnvironment = Application.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment;
            }
            // Copies the values field by field into a new SceneEnvironment rather than keeping a
            // reference, because the blend below changes _sceneEnvironment in place and a
            // reference would drift along with it.
            if (_originalSceneEnvironment == null)
            {
                _originalSceneEnvironment = new SceneEnvironment();
                _originalSceneEnvironment.DynamicRangeEnabled = _sceneEnvironment.DynamicRangeEnabled;
                _originalSceneEnvironment.BloomAmount = _sceneEnvironment.BloomAmount;
                _originalSceneEnvironment.BloomThreshold = _sceneEnvironment.BloomThreshold;
                _originalSceneEnvironment.ExposureAmount = _sceneEnvironment.ExposureAmount;
                _originalSceneEnvironment.DynamicRangeTransitionMaxScale = _sceneEnvironment.DynamicRangeTransitionMaxScale;
                _originalSceneEnvironment.DynamicRangeTransitionMinScale = _sceneEnvironment.DynamicRangeTransitionMinScale;
                _originalSceneEnvironment.DynamicRangeTransitionTime = _sceneEnvironment.DynamicRangeTransitionTime;
                _originalSceneEnvironment.DynamicRangeSaturationAmount = _sceneEnvironment.DynamicRangeSaturationAmount;
                _originalSceneEnvironment.DynamicRangeDarkenAmount = _sceneEnvironment.DynamicRangeDarkenAmount;
                _originalSceneEnvironment.DynamicRangeCinematicAmount = _sceneEnvironment.DynamicRangeCinematicAmount;
            }
            // n is the fraction of the event elapsed: with StartTime 10, EndTime 14 and 11 seconds
            // of game time, elapsedTime is 1, totalTime is 4 and n is 0.25. n is used unclamped,
            // so it equals 0 and 1 only when a call lands exactly on StartTime or EndTime.
            float elapsedTime = (float) gameTime.TotalGameTime.TotalSeconds - StartTime;
            float totalTime = EndTime - StartTime;
            
            float n = elapsedTime / totalTime;
            
            _sceneEnvironment.DynamicRangeEnabled = Enabled;
            // Each setting is From + (To - From) * n: with FromBloomAmount 0, ToBloomAmount 2 and
            // n 0.25, BloomAmount becomes 0.5.
            _sceneEnvironment.BloomAmount = FromBloomAmount + (ToBloomAmount - FromBloomAmount) * n;
            _sceneEnvironment.BloomThreshold = FromBloomThreshold + (ToBloomThreshold - FromBloomThreshold) * n;
            _sceneEnvironment.ExposureAmount = FromExposureAmount + (ToExposureAmount - FromExposureAmount) * n;
            _sceneEnvironment.DynamicRangeTransitionMaxScale = FromHDRTransitionMax + (ToHDRTransitionMax - FromHDRTransitionMax) * n;
            _sceneEnvironment.DynamicRangeTransitionMinScale = FromHDRTransitionMin + (ToHDRTransitionMin - FromHDRTransitionMin) * n;
            _sceneEnvironment.DynamicRangeTransitionTime = FromTransitionTime + (ToTransitionTime - FromTransitionTime) * n;
            _sceneEnvironment.DynamicRangeSaturationAmount = FromSaturationAmount + (ToSaturationAmount - FromSaturationAmount) * n;
            _sceneEnvironment.DynamicRangeDarkenAmount = FromDarkenAmount + (ToDarkenAmount - FromDarkenAmount) * n;
            _sceneEnvironment.DynamicRangeCinematicAmount = FromCinematicAmount + (ToCinematicAmount - FromCinematicAmount) * n;

            // Assigns the environment to whichever camera is active now, so that camera gets the
            // blended values even if the environment was first read from another camera.
            Application.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment = _sceneEnvironment;
        }

        /// <summary>
        /// Calls base.Reset, then restores DynamicRangeEnabled and every blended setting from the
        /// shared snapshot and reassigns the environment to the active camera. If this instance
        /// never ran OnProcess, only base.Reset happens.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if (_originalSceneEnvironment != null && _sceneEnvironment != null)
            {
                _sceneEnvironment.DynamicRangeEnabled = _originalSceneEnvironment.DynamicRangeEnabled;
                _sceneEnvironment.BloomAmount = _originalSceneEnvironment.BloomAmount;
                _sceneEnvironment.BloomThreshold = _originalSceneEnvironment.BloomThreshold;
                _sceneEnvironment.ExposureAmount = _originalSceneEnvironment.ExposureAmount;
                _sceneEnvironment.DynamicRangeTransitionMaxScale = _originalSceneEnvironment.DynamicRangeTransitionMaxScale;
                _sceneEnvironment.DynamicRangeTransitionMinScale = _originalSceneEnvironment.DynamicRangeTransitionMinScale;
                _sceneEnvironment.DynamicRangeTransitionTime = _originalSceneEnvironment.DynamicRangeTransitionTime;
                _sceneEnvironment.DynamicRangeSaturationAmount = _originalSceneEnvironment.DynamicRangeSaturationAmount;
                _sceneEnvironment.DynamicRangeDarkenAmount = _originalSceneEnvironment.DynamicRangeDarkenAmount;
                _sceneEnvironment.DynamicRangeCinematicAmount = _originalSceneEnvironment.DynamicRangeCinematicAmount;

                Application.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment = _sceneEnvironment;
            }
        }

        #endregion
    }
}
