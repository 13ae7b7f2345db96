using System;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

using PastRoller;

namespace Indiefreaks.Xna.Rendering.Gui
{
	/// <summary>
	/// Animated image
	/// </summary>
	internal class AnimatedImage : Control, IGuiElement
	{
		#region Enum
		/// <summary>
		/// Orientation
		/// </summary>
		public enum Orientation
		{
			horizontal,
			vertical
		};
		
		/// <summary>
		/// Play back State
		/// </summary>
		public enum State 
		{
			isPlaying,
			isPaused,
			isStopped
		};
		#endregion
		
		#region Fields
		readonly string _texturePath;
		Orientation _orientation;
		Texture2D _texture;
		int frameWidth;
		int frameHeight;
		int frameCount;
		float timePerFrame;
		int currentFrame;
		bool loop;
		
		float elapsedTime;
		State state;
		#endregion
		
		#region Constructors
		
        /// <summary>
		/// Constructs a new AnimatedImage control.
		/// </summary>
		/// <param name="texturePath">Texture path for this image.</param>
        public AnimatedImage(string texturePath, Orientation orientation, int frameCount, float frameRate, bool loop)
		{
			_texturePath = texturePath;
			_orientation = orientation;
			Color = Color.White;
            frameWidth = 0;
            frameHeight = 0;
            currentFrame = 0;
			this.frameCount = frameCount;
			// A frameRate of zero gives an infinite time per frame, so the animation never moves
			// past its first frame.
			this.timePerFrame = 1.0f / frameRate;
			this.elapsedTime = 0.0f;
			this.loop = loop;
			state = State.isPlaying;
		}

		/// <summary>
		/// The texture comes from the ContentManager and Clone shares it, so this finalizer
		/// only drops the reference; the ContentManager disposes the texture.
		/// </summary>
		~AnimatedImage()
		{
			_texture = null;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// A color to tint this object with.
		/// </summary>
		public Color Color { get; set; }
		#endregion
		
		#region Methods
		/// <summary>
		/// Shows the image and plays the animation from its first frame.
		/// </summary>
		public void Start()
		{
			IsVisible = true;
			state = State.isPlaying;
			currentFrame = 0;
			elapsedTime = 0.00f;
		}
		
		/// <summary>
		/// Stops the playback at the current position.
		/// </summary>
		public void Pause()
		{
			state = State.isPaused;
		}
		
		/// <summary>
		/// Stops the playback and sets the Playhead to the origin of the time line.
		/// </summary>
		public void Stop()
		{
			state = State.isStopped;
			currentFrame = 0;
			elapsedTime = 0.0f;
		}
		
		/// <summary>
		/// Defines the current timeline position while keeping the current playback state.
		/// </summary>
		/// <param name="imageFrame">An integer representing the frame number.</param>
		public void GoTo(int imageFrame)
		{
            // Frames are zero-based, from 0 to frameCount - 1.
            if( imageFrame<0 || imageFrame>=frameCount ) {
				return;
			} else {
				currentFrame = imageFrame;
			}
		}
		
		/// <summary>
		/// Defines the current timeline position and puts the playhead in stop mode.
		/// </summary>
		/// <param name="imageFrame">An integer representing the frame number.</param>
		public void GoToAndStop(int imageFrame)
		{
            if( imageFrame<0 || imageFrame>=frameCount ) {
				return;
			} else {
				Stop();
				currentFrame = imageFrame;
			}
		}
		#endregion
		
		#region Implementation of IContentHost methods
		/// <summary>
		/// Loads the texture from content, and refreshes the texture.
		/// </summary>
		/// <param name="manager">The ContentManager to load from.</param>
		public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			// Load the texture from content.
			_texture = manager.Load<Texture2D>(_texturePath);
			
			// Refresh the texture, and the render target.
			(this as IGuiElement).Refresh(Application.Graphics.GraphicsDevice);
		}

		/// <summary>
		/// Do nothing. Assets only
		/// </summary>
		public override void UnloadContent(IContentCatalogue catalogue)
		{
		}
		
		/// <summary>
		/// Clones this control.
		/// </summary>
		/// <returns>An almost-deep-copy of this control.</returns>
		public override Control Clone()
		{
			// The clone shares the texture instance and gets a frame rate rebuilt from
			// timePerFrame. Its playback state is new, starting playing at frame 0.
			var clone = new AnimatedImage(_texturePath, _orientation, frameCount, 1.0f / timePerFrame, loop)
			{
				_texture = this._texture,
				Color = this.Color,
				Scale = this.Scale,
			};
			
			return clone;
		}
		#endregion
		
		#region Implementation of IGuiElement methods
		/// <summary>
		/// Refreshes the bitmap to include any updates.
		/// </summary>
		/// <param name="device">Graphics device.</param>
		void IGuiElement.Refresh(GraphicsDevice device)
		{
			// Base Refresh runs first, then the render target is created only once.
			Refresh(device);

			// Prepare the render target.
			if (_renderTarget2D == null)
				PrepareRenderTarget(device);
		}
		
		void IGuiElement.Render(SpriteBatch spriteRenderer)
		{
			if (IsVisible)
			{
				var device = spriteRenderer.GraphicsDevice;

				// Update the bitmap to include any changes.
				(this as IGuiElement).Refresh(device);

				// Switch target to this control's render target.
				device.SetRenderTarget(_renderTarget2D);
				// Clearing to transparent lets the frame blend over what is behind the control.
				device.Clear(Color.Transparent);

				// Render this control's components to its render target.
				spriteRenderer.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
				Render(spriteRenderer);
				spriteRenderer.End();

				// Reset target to main back buffer.
				device.SetRenderTarget(null);
			}
		}
		#endregion
		
		#region Overriden rendering methods
		/// <summary>
		/// Renders the image to the current render target.
		/// </summary>
		/// <param name="spriteRenderer">The sprite batch renderer.</param>
		public override void Render(SpriteBatch spriteRenderer)
		{
			base.Render(spriteRenderer);
			switch(this._orientation) {
			default:
				break;
			case Orientation.horizontal:
				// The source rectangle steps across the sheet by frameWidth for each frame.
				// Example: frame 2 of 64-pixel frames starts at x = 128.
				spriteRenderer.Draw(_texture, new Rectangle(0, 0, Width, Height),new Rectangle(currentFrame*frameWidth,0, frameWidth, frameHeight), Color);			
				break;
			case Orientation.vertical:
				spriteRenderer.Draw(_texture, new Rectangle(0, 0, Width, Height),new Rectangle(0, currentFrame*frameHeight, frameWidth, frameHeight), Color);			
				break;
			}
		}

		/// <summary>
		/// Refreshes this control, so that changes to scale and effects are applied.
		/// </summary>
		/// <param name="device">Graphics device.</param>
		public override void Refresh(GraphicsDevice device)
		{
			base.Refresh(device);
			
			// Compute dims
            var gameTime = GameApplication.GameTime;
			// Time always accumulates, but frames only advance while playing. Every whole frame
			// time is consumed per call, so long gaps skip frames to keep the frame rate.
			elapsedTime += ((float)gameTime.ElapsedGameTime.TotalSeconds);
			while(elapsedTime > timePerFrame) {
				if(state == State.isPlaying) {
					currentFrame++;
					// A one-shot animation stops and hides itself after its last frame. A looping
					// one wraps to frame 0.
					if(!loop && currentFrame >= frameCount) {
						Stop();
						IsVisible = false;
					} else {
						currentFrame %= frameCount;
					}
				}
				elapsedTime -= timePerFrame;
			}

			// Avoid divide by 0
			frameCount = frameCount == 0 ? 1 : frameCount;

			switch(_orientation) {
			case Orientation.horizontal:
				// Integer division drops any leftover pixels. Example: a 100 pixel wide sheet with
				// 3 frames uses 33 pixel frames.
				frameWidth = _texture.Width/frameCount;
				frameHeight = _texture.Height;
				break;
			case Orientation.vertical:
				frameWidth = _texture.Width;
				frameHeight = _texture.Height/frameCount;
				break;
			}
			// Scale dimensions
			Width = (int)(frameWidth * Scale.X);
			Height = (int)(frameHeight * Scale.Y);
		}
		#endregion
    }
}
