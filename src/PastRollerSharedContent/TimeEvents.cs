/*
 * Plain data holders for timed level events: each subclass of TimeEvent adds the fields for one
 * kind of event on top of the shared start time, and none of them holds any logic. The fog and HDR
 * kinds hold each setting twice, as a from value and a to value, next to a duration and an enabled
 * flag. The sound kind pairs a difficulty with a song path. The vibration kind holds a bpm, a
 * motor name, an end time and a pulse duration.
 */
using Microsoft.Xna.Framework;

namespace PastRollerSharedContent
{
    /// <summary>
    /// A level event read from "Events/&lt;level&gt;/Events"; MusicComponent turns each kind into a runtime time event.
    /// </summary>
    public class TimeEvent
    {
        /// <summary>
        /// All fields are public and unchecked, so every value read in is kept as it stands,
        /// including a negative time or a null string.
        /// </summary>
        public float startTime;
    }

    public class SoundEvent : TimeEvent
    {
        public string difficulty;
        public string songPath;
    }

    public class VibrationEvent : TimeEvent
    {
        public int bpm;
        public string motor;
        public float endTime;
        public float vibrationDuration;
    }

    public class FogEvent : TimeEvent
    {
        public float duration;
        public bool enabled;
        public Vector3 color;
        public float fromFogStartDistance;
        public float fromFogEndDistance;
        public float toFogStartDistance;
        public float toFogEndDistance;
    }

    public class HDREvent : TimeEvent
    {
        public float duration;
        public bool enabled;
        public float fromBloomAmount;
        public float fromBloomThreshold;
        public float fromExposureAmount;
        public float fromHDRTransitionMax;
        public float fromHDRTransitionMin;
        public float fromTransitionTime;
        public float fromSaturationAmount;
        public float fromDarkenAmount;
        public float fromCinematicAmount;
        public float toBloomAmount;
        public float toBloomThreshold;
        public float toExposureAmount;
        public float toHDRTransitionMax;
        public float toHDRTransitionMin;
        public float toTransitionTime;
        public float toSaturationAmount;
        public float toDarkenAmount;
        public float toCinematicAmount;
    }

    public class ControlEvent : TimeEvent
    {
        public string action;
        public float duration;
    }

    public class AnimationEvent : TimeEvent
    {
        public string animationObjectName;
        public string animationName;
        public bool loop;
    }
}
