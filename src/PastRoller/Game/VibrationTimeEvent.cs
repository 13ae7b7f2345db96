/*
 * Sends controller vibration pulses through a player's input when its time event is processed.
 * Each pulse has a fixed duration and a frequency that an optional delegate may remap. It runs on
 * the left motor, the right motor, both, or alternates between them from one call to the next.
 */
using PastRoller.Managers;
using Microsoft.Xna.Framework;
using Indiefreaks.Xna.Input;

namespace PastRoller.Game
{
	public class VibrationTimeEvent : TimeEvent
	{
		public enum VibrationMotor
		{
			Left,
			Right,
			Both,
			Alternate
		}
		public delegate float FrequencyDelegate(float frequency);

		private PlayerInput playerInput;
		private float duration;
		private float frequency;
		private VibrationMotor motor;
		private VibrationTimeEvent.FrequencyDelegate frequencyDelegate;

		/// <summary>
		/// This field is static, so every instance shares the alternation. Each new instance resets
		/// it to Right, so the next Alternate pulse starts on the left motor.
		/// </summary>
		private static VibrationMotor lastVibrationMotor;
		
		public VibrationTimeEvent(float startTime, float endTime, float rangeTime, PlayerInput playerInput, float duration, float frequency, VibrationMotor motor)
			: base(startTime, endTime, rangeTime)
		{
			this.playerInput = playerInput;
			this.duration = duration;
			this.frequency = frequency;
			this.motor = motor;
			this.frequencyDelegate = null;
			lastVibrationMotor = VibrationMotor.Right;
		}

		public VibrationTimeEvent(float startTime, float endTime, float rangeTime, PlayerInput playerInput, float duration, float frequency, VibrationMotor motor, VibrationTimeEvent.FrequencyDelegate frequencyDelegate)
			: base(startTime, endTime, rangeTime)
		{
			this.playerInput = playerInput;
			this.duration = duration;
			this.frequency = frequency;
			this.motor = motor;
			this.frequencyDelegate = frequencyDelegate;
			lastVibrationMotor = VibrationMotor.Right;
		}

		public override void OnProcess(GameTime gameTime)
		{
			// If the delegate returns zero or less, no vibration is sent and the alternation is
			// left unchanged.
			var frequencyToUse = frequencyDelegate != null ? frequencyDelegate(frequency) : frequency;
			if(frequencyToUse <= 0)
				return;

			if (motor == VibrationMotor.Both || motor == VibrationMotor.Left || (motor == VibrationMotor.Alternate && lastVibrationMotor == VibrationMotor.Right))
			{
				this.playerInput.AddVibration(new Vibration(Vibration.Motor.Left, frequencyToUse, duration));
			}
			if (motor == VibrationMotor.Both || motor == VibrationMotor.Right || (motor == VibrationMotor.Alternate && lastVibrationMotor == VibrationMotor.Left))
			{
				this.playerInput.AddVibration(new Vibration(Vibration.Motor.Right, frequencyToUse, duration));
			}
			
			// Flips the shared side after an Alternate pulse: with last set to Right, the left
			// motor fires and last becomes Left, so the next call fires the right motor.
			if (motor == VibrationMotor.Alternate)
			{
				if (lastVibrationMotor == VibrationMotor.Right)
					lastVibrationMotor = VibrationMotor.Left;
				else
					lastVibrationMotor = VibrationMotor.Right;
			}
				
		}

	}
}
