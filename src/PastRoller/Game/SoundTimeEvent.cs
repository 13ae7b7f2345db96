/*
 * Plays a named sound effect once its time event is processed, and pauses and resumes it as the
 * editor or the game pause state changes. The constructor queues the event for content loading.
 * LoadContent then creates the single playback instance and sets its pitch, and OnProcess, Update
 * and Reset all act on that instance.
 */
using PastRoller.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Indiefreaks.Xna.Core;
namespace PastRoller.Game
{
	public class SoundTimeEvent : TimeEvent, IContentHost
	{
		private string _soundName;
		private SoundEffect soundEffect;
		private SoundEffectInstance soundEffectInstance;

		private bool audioIsPaused = false;
		/// <summary>
		/// Start and end time are both startTime, so the event covers a single instant.
		/// </summary>
		public SoundTimeEvent(float startTime, string soundPath)
			:base(startTime, startTime)
		{
			this._soundName = soundPath;
			this.audioIsPaused = false;
			Application.GameState.PreLoad(this);
		}

		public override void Update(GameTime gameTime)
		{
			if (soundEffectInstance != null)
			{
				if (Application.SunBurn.Editor.EditorAttached || GameApplication.IsPaused)
				{
					audioIsPaused = true;
					soundEffectInstance.Pause();
				}
				else
				{
					// Resumes only a pause that this method caused, so a sound stopped by Reset
					// stays stopped.
					if (audioIsPaused && soundEffectInstance.State == SoundState.Paused)
					{
						soundEffectInstance.Resume();
						audioIsPaused = false;
					}
				}
			}
		}

		public override void OnProcess(GameTime gameTime)
		{
			// Relies on LoadContent having created the instance; the state check keeps a sound
			// that is already playing from restarting on each call.
			if (soundEffectInstance.State != SoundState.Playing)
			{
				soundEffectInstance.Play();
			}
		}

		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			soundEffect = manager.Load<SoundEffect>("Sounds/" + _soundName);
			if (soundEffectInstance == null)
			{
				soundEffectInstance = soundEffect.CreateInstance();
				float speedUp = ((PlayGameState)Application.GameState).SpeedUp;
				// Only the exact SpeedUp values 1.25, 1.5 and 1.75 change the pitch; any other
				// value keeps the instance's default pitch.
				if (speedUp == 1.25f)
				{
					soundEffectInstance.Pitch = 0.320f;
				}
				else if (speedUp == 1.5f)
				{
					soundEffectInstance.Pitch = 0.582f;
				}
				else if (speedUp == 1.75f)
				{
					soundEffectInstance.Pitch = 0.807f;
				}
			}
		}

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}

		public override void Reset()
		{
			base.Reset();
			this.audioIsPaused = false;
			this.soundEffectInstance.Stop();
		}
	}
}
