/*
 * Schedules time events against a clock that runs while the manager is started and the game isn't
 * paused. Events are grouped by start time in a dictionary, alongside a sorted list of those
 * times. Update walks that list in order and stops at the first time still in the future.
 */
using System;
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;

namespace PastRoller.Managers
{
	public class TimeEventManager : IUpdatableManager
	{
		private SceneInterface sceneInterface;
		private Dictionary<float, List<TimeEvent>> _timeEvents = new Dictionary<float, List<TimeEvent>>();
		private List<float> orderedTimes = new List<float>();
		private List<float> timeToRemove = new List<float>();
		public TimeEventManager(SceneInterface sceneInterface)
		{
			this.sceneInterface = sceneInterface;
			_timeEvents = new Dictionary<float, List<TimeEvent>>();
			orderedTimes = new List<float>();
			this.timeToRemove = new List<float>();
			this.IsStarted = false;
			this.elapsedTime = 0f;
			this.ManagerProcessOrder = 10;
		}
		#region IUnloadable Members

		public void Unload()
		{
			Clear();
		}

		#endregion

		#region IManager Members

		public void ApplyPreferences(ISystemPreferences preferences)
		{
		}

		public void Clear()
		{
			sceneInterface = null;
			_timeEvents.Clear();
			orderedTimes.Clear();
			this.IsStarted = false;
			this.elapsedTime = 0f;
		}


		/// <summary>
		/// Rewinds the clock and resets each event but keeps them registered, unlike Clear, which
		/// drops the events and the scene.
		/// </summary>
		public void Reset()
		{
			this.IsStarted = false;
			this.elapsedTime = 0f;
			foreach (var item in _timeEvents)
			{
				foreach (var timeEvent in item.Value)
				{
					timeEvent.Reset();
				}
			}
		}

		#endregion

		#region IManagerService Members
		/// <summary>
		/// OwnerScene Interface
		/// </summary>
		public IManagerServiceProvider OwnerSceneInterface
		{
			get { return sceneInterface; }
		}

		#endregion

		#region IManagerType Members

		public Type ManagerType
		{
			get { return typeof(TimeEventManager); }
		}

		#endregion
		#region IUpdatableManager Members
		public bool IsStarted { get; private set; }
		public void Start()
		{
			this.IsStarted = true;
		}

		public void Stop()
		{
			this.IsStarted = false;
			this.elapsedTime = 0;
		}

		public int ManagerProcessOrder { get; set; }

		#endregion

		public void AddTimeEvent(TimeEvent timeEvent)
		{
			if (!_timeEvents.ContainsKey(timeEvent.StartTime))
			{
				_timeEvents.Add(timeEvent.StartTime, new List<TimeEvent>());
				orderedTimes.Add(timeEvent.StartTime);
				// Re-sorting after each new time keeps orderedTimes ascending, which the early
				// break in Update depends on.
				orderedTimes.Sort();
			}
			_timeEvents[timeEvent.StartTime].Add(timeEvent);
		}
		private float elapsedTime;
		public void Update(GameTime gametime)
		{
			if (this.IsStarted)
			{
				if (!GameApplication.IsPaused)
				{
					this.elapsedTime += (float)gametime.ElapsedGameTime.TotalSeconds;
					foreach (var t in orderedTimes)
					{
						// Process is called on every due event on every frame. The list is
						// ascending, so the first future time ends the walk.
						if (t <= this.elapsedTime)
						{
							foreach (var timeevent in _timeEvents[t])
							{
								// The total time is the manager's own clock converted to ticks at
								// 10,000,000 per second, so 2.5 s gives 25,000,000.
								timeevent.Process(new GameTime(new TimeSpan((long)(10000000f*this.elapsedTime)), gametime.ElapsedGameTime));
							}
							continue;
						}
						break;
					}
				}
				// This runs even while the game is paused, so events can react to the pause, as
				// SoundTimeEvent does.
				foreach (var item in _timeEvents)
				{
					foreach (var timeEvent in item.Value)
					{
						timeEvent.Update(gametime);
					}
				}
			}
		}
	}
}
