/*
 * Turns the level's authored timeline into runtime events and starts them when the player's ball
 * reaches the entity this component is attached to. OnInitialize hands the component to the play
 * state's PreLoad. LoadContent appends the level's TimeEvent array to timeEvents.
 * OnAddedToParentObject converts each entry into a sound, vibration, fog, HDR, control or
 * animation time event on the shared TimeEventManager, dividing times by the play state's SpeedUp.
 * OnUpdate then tests for the ball each frame until that manager reports it has started. Of the
 * component's own state, only enableEventSystem is written by the manual serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PastRoller.Managers;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Components;
using PastRoller.Game;
using PastRollerSharedContent;
using TimeEvent = PastRollerSharedContent.TimeEvent;
using SynapseGaming.LightingSystem.Lights;
using LannoRix.Utils;

namespace PastRoller.Components.Sunburn
{
    /// <summary>
    /// The component is attached to an ISceneEntity, and that ParentObject's world bounding box is
    /// the trigger volume tested in OnUpdate.
    /// </summary>
    public class MusicComponent : BaseComponentManualSerialization<ISceneEntity>, IContentHost
    {
        #region Attributes

        /// <summary>
        /// The list of events to execute at the given time.
        /// </summary>
        private List<TimeEvent> timeEvents;

        /// <summary>
        /// The song name.
        /// </summary>
        private string songName;

        /// <summary>
        /// A boolean to enable the event system.
        /// </summary>
        private bool enableEventSystem;

        #endregion

        #region Properties

        /// <summary>
        /// When this is false, OnAddedToParentObject registers nothing and startMusicAndEvents
        /// never starts the manager, so OnUpdate keeps testing for the ball every frame.
        /// </summary>
        [EditorProperty(
            true,
            Description = "Enable Event System",
            ControlType = ControlType.DropDownList,
            ToolTipText = "Enable the event system"
        )]
        public bool EnableEventSystem
        {
            get { return enableEventSystem; }
            set { enableEventSystem = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public MusicComponent()
        {
            // Level is read from the current game state cast to PlayGameState, so the component
            // must be constructed while a play state is active.
            songName = "level" + (Application.GameState as PlayGameState).Level;
            enableEventSystem = true;
            // No event at the beginning
            timeEvents = new List<TimeEvent>();
        }

        /// <summary>
        /// PreLoad registers this IContentHost with the play state. LoadContent is the only place
        /// timeEvents gets filled, so the list stays empty until it runs.
        /// </summary>
        public override void OnInitialize()
        {
            base.OnInitialize();
            (Application.GameState as PlayGameState).PreLoad(this);
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
        }

        /// <summary>
        /// Only the entries in timeEvents at the moment this runs are translated and registered;
        /// entries appended to the list later are never passed to the manager.
        /// </summary>
        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();

            if (enableEventSystem)
            {
                TimeEventManager timeEventManager = Application.SunBurn.GetManager<TimeEventManager>(true);

                // All authored times are divided by SpeedUp, so faster play fires events sooner.
                // For example, with SpeedUp 1.25 an event authored at 10 starts at 8.
                foreach (TimeEvent timeEvent in timeEvents)
                {
                    // Handle game speed
                    float startTime = timeEvent.startTime / (Application.GameState as PlayGameState).SpeedUp;

                    // Translate the event in a runtime event
                    if (timeEvent is SoundEvent)
                    {
                        SoundEvent soundEvent = (timeEvent as SoundEvent);
                        // Only sound events whose difficulty string is exactly "normal" become
                        // SoundTimeEvents. Any other value, including a different letter case,
                        // falls through the switch and the event is dropped.
                        switch (soundEvent.difficulty) 
                        {
                            case "normal":
                                timeEventManager.AddTimeEvent(new SoundTimeEvent(startTime, soundEvent.songPath));
                                break;
                        }
                    }
                    else if (timeEvent is VibrationEvent)
                    {
                        VibrationEvent vibrationEvent = (timeEvent as VibrationEvent);

                        // A bpm of zero or less skips the event entirely, which also keeps the
                        // beat-interval division below from dividing by zero.
                        if (vibrationEvent.bpm > 0)
                        {
                            // Parse motor
                            VibrationTimeEvent.VibrationMotor motor;
                            switch (vibrationEvent.motor)
                            {
                                case "Left":
                                    motor = VibrationTimeEvent.VibrationMotor.Left;
                                    break;
                                case "Right":
                                    motor = VibrationTimeEvent.VibrationMotor.Right;
                                    break;
                                case "Both":
                                    motor = VibrationTimeEvent.VibrationMotor.Both;
                                    break;
                                case "Alternate":
                                    motor = VibrationTimeEvent.VibrationMotor.Alternate;
                                    break;
                                default:
                                    // The motor string must match one of the four names exactly.
                                    // Any other value throws out of the loop and stops
                                    // registration of the remaining events.
                                    throw new Exception("Unknown motor " + vibrationEvent.motor);
                            }
                            // Compute duration between two beats in second, at the game speed
                            float duration = 60 / (float)vibrationEvent.bpm / (Application.GameState as PlayGameState).SpeedUp;
                            // Handle game speed
                            float endTime = vibrationEvent.endTime / (Application.GameState as PlayGameState).SpeedUp;
                            // For example, bpm 120 at SpeedUp 1.25 gives 60 / 120 / 1.25 = 0.4
                            // between beats. The per-beat vibrationDuration is passed unscaled,
                            // unlike the start, end and interval. ComputeFrequency is supplied as
                            // a delegate, so its value is computed whenever the event calls it.
                            timeEventManager.AddTimeEvent(new VibrationTimeEvent(
                                startTime,
                                endTime,
                                duration, 
                                SessionManager.CurrentSession.PlayerOne.Input, 
                                vibrationEvent.vibrationDuration, // The vibration duration
                                0.0f, // Intensity not used in XNA
                                motor,
                                new VibrationTimeEvent.FrequencyDelegate(ComputeFrequency)
                            ));
                        }
                    }
                    else if (timeEvent is FogEvent)
                    {
                        FogEvent fogEvent = (timeEvent as FogEvent);
                        // Cache the begin & end event for this fog transition
                        float endEventTime = (timeEvent.startTime + fogEvent.duration) / (Application.GameState as PlayGameState).SpeedUp;
                        // The authored duration is added before scaling, so the transition shrinks
                        // with the speed. For example, start 10 with duration 2 at SpeedUp 1.25
                        // ends at 12 / 1.25 = 9.6.
                        FogTimeEvent fogTimeEvent = new FogTimeEvent(
                            startTime,
                            endEventTime,
                            fogEvent.enabled,
                            fogEvent.color,
                            fogEvent.fromFogStartDistance,
                            fogEvent.fromFogEndDistance,
                            fogEvent.toFogStartDistance,
                            fogEvent.toFogEndDistance
                        );
                        timeEventManager.AddTimeEvent(fogTimeEvent);
                    }
                    else if (timeEvent is HDREvent)
                    {
                        HDREvent hdrEvent = (timeEvent as HDREvent);
                        // Cache the begin & end event for this HDR transition
                        float endEventTime = (timeEvent.startTime + hdrEvent.duration) / (Application.GameState as PlayGameState).SpeedUp;
                        // Start and end are scaled the same way as in the fog branch, and every
                        // from/to value is passed through unchanged.
                        HDRTimeEvent hdrTimeEvent = new HDRTimeEvent(
                            startTime,
                            endEventTime,
                            hdrEvent.enabled,
                            hdrEvent.fromBloomAmount,
                            hdrEvent.fromBloomThreshold,
                            hdrEvent.fromExposureAmount,
                            hdrEvent.fromHDRTransitionMax,
                            hdrEvent.fromHDRTransitionMin,
                            hdrEvent.fromTransitionTime,
                            hdrEvent.fromSaturationAmount,
                            hdrEvent.fromDarkenAmount,
                            hdrEvent.fromCinematicAmount,
                            hdrEvent.toBloomAmount,
                            hdrEvent.toBloomThreshold,
                            hdrEvent.toExposureAmount,
                            hdrEvent.toHDRTransitionMax,
                            hdrEvent.toHDRTransitionMin,
                            hdrEvent.toTransitionTime,
                            hdrEvent.toSaturationAmount,
                            hdrEvent.toDarkenAmount,
                            hdrEvent.toCinematicAmount
                        );
                        timeEventManager.AddTimeEvent(hdrTimeEvent);
                    }
                    else if (timeEvent is ControlEvent)
                    {
                        ControlEvent controlEvent = (timeEvent as ControlEvent);
                        ControlTimeEvent.ControlAction action;
                        // The action string must equal a ControlAction member name exactly. Any
                        // unmatched string throws and stops registration of the rest of the list.
                        switch (controlEvent.action)
                        {
                            case "None":
                                action = ControlTimeEvent.ControlAction.None;
                                break;
                            case "Jump":
                                action = ControlTimeEvent.ControlAction.Jump;
                                break;
                            case "HightJump":
                                action = ControlTimeEvent.ControlAction.HightJump;
                                break;
                            case "Shrink":
                                action = ControlTimeEvent.ControlAction.Shrink;
                                break;
                            case "Expand":
                                action = ControlTimeEvent.ControlAction.Expand;
                                break;
                            default:
                                throw new Exception("Unknown action " + controlEvent.action);
                        }
                        // Cache the begin & end event for this control action
                        float endEventTime = (timeEvent.startTime + controlEvent.duration) / (Application.GameState as PlayGameState).SpeedUp;
                        // The control action spans the scaled start to the scaled
                        // start-plus-duration, computed as in the fog branch.
                        ControlTimeEvent controlTimeEvent = new ControlTimeEvent(
                            startTime,
                            endEventTime,
                            action
                        );
                        timeEventManager.AddTimeEvent(controlTimeEvent);
                    }
                    else if (timeEvent is AnimationEvent)
                    {
                        // Unlike the other branches, the end here is the unscaled startTime plus
                        // 9999, not a value divided by SpeedUp.
                        AnimationEvent animationEvent = (timeEvent as AnimationEvent);
                        // Add 9999s to avoid the anim close
                        AnimationTimeEvent animationTimeEvent = new AnimationTimeEvent(
                            startTime,
                            timeEvent.startTime + 9999.0f,
                            animationEvent.animationObjectName,
                            animationEvent.animationName,
                            animationEvent.loop
                        );
                        timeEventManager.AddTimeEvent(animationTimeEvent);
                    }
                }
            }
        }

        /// <summary>
        /// This runs every frame, but the intersection test is skipped once the shared
        /// TimeEventManager reports it has started, whichever code started it.
        /// </summary>
        public override void OnUpdate(GameTime gameTime)
        {
            TimeEventManager eventManager = Application.SunBurn.GetManager<TimeEventManager>(true);
            if (!eventManager.IsStarted)
            {
                // Check if ball intersect with this music component
                // Wait for the ball
                if (ParentObject.WorldBoundingBox.Intersects(((PlayGameState)Application.GameState).PlayerBall.WorldBoundingSphere))
                {
                    // This is the only place this component starts the manager. It happens on the
                    // first frame in which the parent's box and the ball's sphere overlap.
                    startMusicAndEvents();
                }
            }
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // The asset path is "Events/" plus GameTools.LevelNameFactory of the current level
            // plus "/Events". AddRange appends, so a second load would add the same events again.
            TimeEvent[] evts = manager.Load<TimeEvent[]>("Events/" + GameTools.LevelNameFactory((Application.GameState as PlayGameState).Level) + "/Events");
            timeEvents.AddRange(evts);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
            // Nothing
        }

        // Can be use as an event callback too
        private void startMusicAndEvents()
        {
            // ...and start first event
            if (enableEventSystem)
            {
                // This call is guarded by the same flag that gates registration, so a component
                // with the event system off never starts the shared manager.
                Application.SunBurn.GetManager<TimeEventManager>(true).Start();
            }
        }

        // To pass as parameter to VibrationTimeEvent
        private static float ComputeFrequency(float frequency)
        {
            // The frequency argument is ignored, and the result depends only on the player's
            // current lives. For example, 3 lives give 0.15 * 3 = 0.45, and losing a life changes
            // the next value returned.
            return 0.15f * ((PlayGameState)Application.GameState).Player.Lives;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Only the event-system flag is persisted, under the key "EventSystem". The event list
            // comes from content in LoadContent instead.
            info.AddValue("EventSystem", enableEventSystem);
        }

        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);

            // The key must match the one written in GetObjectData for the flag to round-trip.
            SerializationHelper.DeserializeField(ref enableEventSystem, info, "EventSystem", true);
        }

        #endregion
    }
}
