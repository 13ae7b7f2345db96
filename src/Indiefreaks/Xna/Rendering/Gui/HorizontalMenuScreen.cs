using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Rendering;
using Indiefreaks.Xna.Input;
using PastRoller;

namespace Indiefreaks.Xna.Rendering.Gui
{
	/// <summary>
	/// Menu screen where the left stick moves focus sideways between focusable controls; up and
	/// down are passed to the focused control.
	/// </summary>
	public class HorizontalMenuScreen : Screen
	{
		/// <summary>
		/// Holds only controls with CanFocus, in the order they were added; the focused index
		/// points into this list.
		/// </summary>
		private readonly List<Control> _focusableControls;
		private int _focusedControlIndex;
		private float _movementSleep;

		/// <summary>
		/// Initializes a new instance of the <see cref="HorizontalMenuScreen"/> class.
		/// </summary>
		public HorizontalMenuScreen()
			: base(true, true, GameApplication.PlayerInput)
		{
			_focusableControls = new List<Control>();
		}

		public event EventHandler BackClicked;
		/// <summary>
		/// Called when this screen is about to be focused.
		/// </summary>
		public override void OnFocusAcquired()
		{
			// On an empty screen there is nothing to focus, and indexing would throw.
			if (_focusableControls.Count != 0)
				_focusableControls[_focusedControlIndex].SetFocus();

			base.OnFocusAcquired();
		}

		/// <summary>
		/// Called when a new screen is about to be focused.
		/// </summary>
		public override void OnFocusLost()
		{
			if (_focusableControls.Count != 0)
				_focusableControls[_focusedControlIndex].LoseFocus();

			base.OnFocusLost();
		}

		/// <summary>
		/// Adds the specified control to this screen.
		/// </summary>
		/// <param name="control">The control to add.</param>
		public override void Add(Control control)
		{
			if (control.CanFocus)
				_focusableControls.Add(control);

			base.Add(control);
		}

		/// <summary>
		/// Removes the specified control from this screen.
		/// </summary>
		/// <param name="control">The control to remove.</param>
		public override void Remove(Control control)
		{
			if (control.CanFocus)
				_focusableControls.Remove(control);
			// The focus stays within the focusable controls left.
			_focusedControlIndex = Math.Min(_focusedControlIndex, Math.Max(0, _focusableControls.Count - 1));

			base.Remove(control);
		}

		/// <summary>
		/// Removes all controls from this screen.
		/// </summary>
		public override void RemoveAll()
		{
			_focusableControls.Clear();
			_focusedControlIndex = 0;
			base.RemoveAll();
		}

		/// <summary>
		/// Handles the input.
		/// </summary>
		/// <param name="input">The input data.</param>
		/// <param name="gameTime">The game time.</param>
		public override void HandleInput(PlayerInput input, GameTime gameTime)
		{
			// Back fires on button release, before the menu check, so it works whether or not the
			// screen is a menu.
			if (input.Buttons.B.IsReleased || input.Buttons.Back.IsReleased)
			{
				if (BackClicked != null)
				{
					BackClicked(this, EventArgs.Empty);
				}
			}
			// When the screen is not a menu, every visible focusable control gets the raw input
			// and focus is not moved.
			if (!IsMenu)
				foreach (var control in _focusableControls)
				{
					if (control.IsVisible)
					{
						control.HandleInput(input, gameTime);
					}
				}
			else
			{
				if (_focusableControls.Count == 0)
					return;

				if (input.Buttons.A.IsReleased)
					_focusableControls[_focusedControlIndex].OnClicked();

				var newFocusedControlIndex = _focusedControlIndex;

				// Vertical stick input takes priority, so a diagonal push never moves focus
				// sideways.
				if (input.ThumbSticks.LeftStick.Y > 0.0f)
				{
					// Repeat throttle: an action fires on the first frame the stick is pushed,
					// then again each time InputSensibility seconds build up while it is held.
					if (_movementSleep.Equals(0.0f) || _movementSleep >= InputSensibility)
					{
						_focusableControls[newFocusedControlIndex].OnInputUp();
						_movementSleep = 0.0f;
					}
					_movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
				}
				else if (input.ThumbSticks.LeftStick.Y < 0.0f)
				{
					if (_movementSleep.Equals(0.0f) || _movementSleep >= InputSensibility)
					{
						_focusableControls[newFocusedControlIndex].OnInputDown();
						_movementSleep = 0.0f;
					}
					_movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
				}
				else if (input.ThumbSticks.LeftStick.X > 0.0f)
				{
					if (_movementSleep.Equals(0.0f) || _movementSleep >= InputSensibility)
					{
						// Focus is clamped at the ends instead of wrapping; at the last control
						// the index stays put and focus does not change.
						newFocusedControlIndex = newFocusedControlIndex + 1;
						if (newFocusedControlIndex > _focusableControls.Count - 1)
						{
							newFocusedControlIndex = _focusableControls.Count - 1;
						}
						// The right-input notice goes to the control that had focus before the
						// move, because the focused index is only updated below.
						_focusableControls[_focusedControlIndex].OnInputRight();
						_movementSleep = 0.0f;
					}
					_movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
				}
				else if (input.ThumbSticks.LeftStick.X < 0.0f)
				{
					if (_movementSleep.Equals(0.0f) || _movementSleep >= InputSensibility)
					{
						newFocusedControlIndex = newFocusedControlIndex - 1;
						if (newFocusedControlIndex < 0)
						{
							newFocusedControlIndex = 0;
						}
						_focusableControls[_focusedControlIndex].OnInputLeft();
						_movementSleep = 0.0f;
					}
					_movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
				}
				else
					_movementSleep = 0.0f;

				// Focus moves only when the clamped index changed, so the old control loses focus
				// before the new one gains it.
				if (newFocusedControlIndex != _focusedControlIndex)
				{
					_focusableControls[_focusedControlIndex].LoseFocus();
					_focusedControlIndex = newFocusedControlIndex;
					_focusableControls[_focusedControlIndex].SetFocus();
				}
			}
		}
	}
}
