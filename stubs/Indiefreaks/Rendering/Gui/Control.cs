// Stand-in for the Indiefreaks Game Framework (IGF): the base of GUI controls, each drawn into its own render target.
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.Xna.Rendering.Gui
{
    /// <summary>
    /// A control renders itself (Render) into its render target of Width x Height, Scale included;
    /// its screen draws that target at X,Y with Rotation around Origin.
    /// </summary>
    public abstract class Control : IGuiElement, IContentHost
    {
        protected RenderTarget2D _renderTarget2D;

        protected Control()
        {
            IsVisible = true;
            Scale = Vector2.One;
        }

        public event EventHandler Clicked;
        public event EventHandler FocusAcquired;
        public event EventHandler InputLeft;
        public event EventHandler InputRight;

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; protected set; }

        public int Height { get; protected set; }

        public bool IsVisible { get; set; }

        public Vector2 Scale { get; set; }

        public float Rotation { get; set; }

        public Vector2 Origin { get; set; }

        public virtual bool CanFocus
        {
            get { return false; }
        }

        public IGuiElement Parent { get; internal set; }

        internal bool HasFocus { get; private set; }

        /// <summary>
        /// Null until the control's content is loaded.
        /// </summary>
        internal RenderTarget2D RenderTarget
        {
            get { return _renderTarget2D; }
        }

        public void SetFocus()
        {
            HasFocus = true;
            OnFocusAcquired();
        }

        public void LoseFocus()
        {
            HasFocus = false;
        }

        /// <summary>
        /// Nothing to do: the controls are drawn into their render targets each frame.
        /// </summary>
        public void Invalidate()
        {
        }

        /// <summary>
        /// A control gets no input of its own: every screen with focus is a menu, which clicks its focused control.
        /// </summary>
        public virtual void HandleInput(PlayerInput input, GameTime gameTime)
        {
        }

        public virtual void OnClicked()
        {
            if (Clicked != null)
                Clicked(this, EventArgs.Empty);
        }

        public virtual void OnInputUp()
        {
        }

        public virtual void OnInputDown()
        {
        }

        public virtual void OnInputRight()
        {
            if (InputRight != null)
                InputRight(this, EventArgs.Empty);
        }

        public virtual void OnInputLeft()
        {
            if (InputLeft != null)
                InputLeft(this, EventArgs.Empty);
        }

        protected virtual void OnFocusAcquired()
        {
            if (FocusAcquired != null)
                FocusAcquired(this, EventArgs.Empty);
        }

        /// <summary>
        /// Brings Width and Height up to date; the base control has no size of its own.
        /// </summary>
        public virtual void Refresh(GraphicsDevice device)
        {
        }

        public void PrepareRenderTarget(GraphicsDevice device)
        {
            if (_renderTarget2D != null)
                _renderTarget2D.Dispose();
            _renderTarget2D = new RenderTarget2D(device, Math.Max(1, Width), Math.Max(1, Height));
        }

        /// <summary>
        /// Draws the control at 0,0 into the current render target; the base control draws nothing.
        /// </summary>
        public virtual void Render(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// A shallow copy; only the game's AnimatedImage overrides it.
        /// </summary>
        public virtual Control Clone()
        {
            return (Control)MemberwiseClone();
        }

        public abstract void LoadContent(IContentCatalogue catalogue, ContentManager manager);

        public abstract void UnloadContent(IContentCatalogue catalogue);

        void IGuiElement.Refresh(GraphicsDevice device)
        {
            Refresh(device);
            if (_renderTarget2D == null || _renderTarget2D.Width != Math.Max(1, Width) ||
                _renderTarget2D.Height != Math.Max(1, Height))
                PrepareRenderTarget(device);
        }

        void IGuiElement.Render(SpriteBatch spriteBatch)
        {
            var device = spriteBatch.GraphicsDevice;
            ((IGuiElement)this).Refresh(device);

            device.SetRenderTarget(_renderTarget2D);
            device.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            Render(spriteBatch);
            spriteBatch.End();
            device.SetRenderTarget(null);
        }
    }
}
