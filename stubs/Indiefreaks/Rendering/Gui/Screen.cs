// Stand-in for the Indiefreaks Game Framework (IGF): a GUI screen holding controls, drawn and given input by the GuiManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    /// <summary>
    /// A menu screen with focus moves focus among its visible focusable controls with up and down,
    /// clicks the focused control with A and raises BackButtonPressed on B or Back.
    /// </summary>
    public class Screen : IGuiElement
    {
        private readonly List<Control> _controls = new List<Control>();
        private float _movementSleep;

        public Screen(bool renderToScreen)
            : this(renderToScreen, false)
        {
        }

        public Screen(bool renderToScreen, bool isMenu)
            : this(renderToScreen, isMenu, null)
        {
        }

        public Screen(bool renderToScreen, bool isMenu, PlayerInput playerInput)
        {
            IsMenu = isMenu;
            PlayerInput = playerInput;
            Alpha = 1f;
            IsVisible = true;
            InputSensibility = 0.2f;
        }

        public event EventHandler BackButtonPressed;

        public float Alpha { get; set; }

        /// <summary>
        /// Horizontal offset added to every control's X.
        /// </summary>
        public int X { get; set; }

        public bool IsVisible { get; set; }

        public bool HasFocus { get; set; }

        /// <summary>
        /// The input this screen reads; the GuiManager uses player one's when it is null.
        /// </summary>
        public PlayerInput PlayerInput { get; set; }

        public bool IsMenu { get; private set; }

        /// <summary>
        /// Seconds between two focus moves while a direction is held.
        /// </summary>
        public float InputSensibility { get; private set; }

        public void SetFocus()
        {
            HasFocus = true;
            OnFocusAcquired();
        }

        public void LoseFocus()
        {
            HasFocus = false;
            OnFocusLost();
        }

        /// <summary>
        /// A menu whose controls have no focus yet gives it to its first visible focusable control.
        /// </summary>
        public virtual void OnFocusAcquired()
        {
            if (IsMenu && !_controls.Any(control => control.HasFocus))
            {
                var first = FocusableControls().FirstOrDefault();
                if (first != null)
                    first.SetFocus();
            }
        }

        /// <summary>
        /// The focused control keeps its focus, so the menu resumes where it was.
        /// </summary>
        public virtual void OnFocusLost()
        {
        }

        /// <summary>
        /// Lays the screen out before it is drawn; nothing by default.
        /// </summary>
        public virtual void Refresh(GraphicsDevice device)
        {
        }

        public virtual void Add(Control control)
        {
            control.Parent = this;
            _controls.Add(control);
        }

        public virtual void Remove(Control control)
        {
            control.Parent = null;
            _controls.Remove(control);
        }

        public virtual void RemoveAll()
        {
            foreach (var control in _controls)
                control.Parent = null;
            _controls.Clear();
        }

        public virtual void HandleInput(PlayerInput input, GameTime gameTime)
        {
            if (input.Buttons.B.IsReleased || input.Buttons.Back.IsReleased)
            {
                if (BackButtonPressed != null)
                    BackButtonPressed(this, EventArgs.Empty);
            }

            var controls = FocusableControls().ToList();
            var focused = controls.FirstOrDefault(control => control.HasFocus);
            if (focused != null && input.Buttons.A.IsReleased)
                focused.OnClicked();

            var up = input.ThumbSticks.LeftStick.Y > 0f || input.Buttons.DpadUp.IsDown;
            var down = input.ThumbSticks.LeftStick.Y < 0f || input.Buttons.DpadDown.IsDown;
            if (up == down)
            {
                _movementSleep = 0f;
                return;
            }

            // A move fires on the first frame a direction is held, then every InputSensibility seconds.
            if (_movementSleep.Equals(0f) || _movementSleep >= InputSensibility)
            {
                _movementSleep = 0f;
                if (controls.Count != 0 && HasFocus)
                {
                    var index = controls.IndexOf(focused);
                    var next = controls[MathHelper.Clamp(index < 0 ? 0 : index + (up ? -1 : 1), 0, controls.Count - 1)];
                    if (focused != null && up)
                        focused.OnInputUp();
                    else if (focused != null)
                        focused.OnInputDown();
                    if (next != focused)
                    {
                        if (focused != null)
                            focused.LoseFocus();
                        next.SetFocus();
                    }
                }
            }
            _movementSleep += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Each visible loaded control first draws itself into its render target, then the targets are
        /// drawn at the controls' places with the screen's X and Alpha.
        /// </summary>
        void IGuiElement.Render(SpriteBatch spriteBatch)
        {
            var controls = _controls.Where(control => control.IsVisible && control.RenderTarget != null).ToArray();
            foreach (IGuiElement control in controls)
                control.Render(spriteBatch);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            foreach (var control in controls)
            {
                if (control.IsVisible)
                    spriteBatch.Draw(control.RenderTarget, new Vector2(X + control.X, control.Y), null, Color.White * Alpha,
                                     control.Rotation, control.Origin, 1f, SpriteEffects.None, 0f);
            }
            spriteBatch.End();
        }

        private IEnumerable<Control> FocusableControls()
        {
            return _controls.Where(control => control.CanFocus && control.IsVisible);
        }
    }
}
