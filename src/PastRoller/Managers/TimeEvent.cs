/*
 * Schedules events against total game time: Process decides on each frame whether an event is
 * active and, while it is, runs OnProcess once per RangeTime seconds of accumulated frame time,
 * with begin and end hooks around the active span. Reset returns an event to its unstarted state
 * so the same instance can run again.
 */
using System;
using Microsoft.Xna.Framework;
using Indiefreaks.Xna;
using Indiefreaks.Xna.Core;

namespace PastRoller.Managers
{
    public abstract class TimeEvent
    {
        public System.EventHandler BeginProcess;
        public System.EventHandler EndProcess;

        public float StartTime { get; private set; }
        public float EndTime { get; private set; }
        public float RangeTime { get; private set; }

        /// <summary>
        /// Frame time collected toward the next OnProcess call; whatever is left after a call is
        /// kept.
        /// </summary>
        private float currentRangeTime;

        public int ExcecutionCount
        {
            get;
            set;
        }

        public TimeEvent(float startTime, float endTime)
        {
            currentRangeTime = 0.0f;
            _started = false;
            _ended = false;

            StartTime = startTime;
            EndTime = endTime;
            RangeTime = 0f;

            ExcecutionCount = 0;
        }

        public TimeEvent(float startTime, float endTime, float rangeTime)
        {
            currentRangeTime = 0.0f;
            _started = false;
            _ended = false;

            StartTime = startTime;
            EndTime = endTime;
            RangeTime = rangeTime;

            ExcecutionCount = 0;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        private bool _started;
        private bool _ended;

        // Returns true while the event is active
        public bool Process(GameTime gameTime)
        {
            // Active once StartTime is reached, either until the first execution or up to EndTime:
            // with StartTime 2 and EndTime 5, it runs from 2 s to 5 s, and past 5 s if it has not
            // executed yet.
            if (StartTime <= gameTime.TotalGameTime.TotalSeconds && ExcecutionCount == 0 || StartTime <= gameTime.TotalGameTime.TotalSeconds && gameTime.TotalGameTime.TotalSeconds <= EndTime)
            {
                // The base OnBeginTimeEvent sets _started, so an override that skips it gets the
                // hook again every frame.
                if (_started == false)
                    OnBeginTimeEvent();

                currentRangeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Each call uses up RangeTime and keeps the rest: with RangeTime 1, a total of
                // 1.02 runs once and leaves 0.02; with RangeTime 0 it runs on every active frame.
                if (currentRangeTime >= RangeTime)
                {
                    ++ExcecutionCount;

                    // Custom event handling
                    if (BeginProcess != null)
                        BeginProcess(this, EventArgs.Empty);

                    OnProcess(gameTime);

                    // Custom event handling
                    if (EndProcess != null)
                        EndProcess(this, EventArgs.Empty);

                    currentRangeTime -= RangeTime;
                }

                return true;
            }

            // The end hook fires on the first inactive frame after EndTime, and only once, because
            // OnEndTimeEvent sets _ended.
            if (this.EndTime < gameTime.TotalGameTime.TotalSeconds && _ended == false)
                OnEndTimeEvent();

            return false;
        }

        public abstract void OnProcess(GameTime gameTime);


        public virtual void OnBeginTimeEvent()
        {
            _started = true;
        }

        public virtual void OnEndTimeEvent()
        {
            _ended = true;
        }

        public virtual void Reset()
        {
            currentRangeTime = 0;
            _started = false;
            _ended = false;

            ExcecutionCount = 0;
        }
    }
}
