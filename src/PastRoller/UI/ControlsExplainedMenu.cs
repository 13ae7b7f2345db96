/*
 * Full-screen help overlay with a darkened backdrop, the how-to image, and a B button prompt
 * labelled "BACK" near the bottom-right; the screen starts fully transparent.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Application = Indiefreaks.Xna.Core.Application;

namespace PastRoller.UI
{
	public class ControlsExplainedMenu : Screen, IContentHost
	{
		private readonly Image _backgroundImage;
		private readonly Image _controlsExplainedImage;

	    private readonly Image buttonB;
		private readonly Label textB;

		public ControlsExplainedMenu()
            : base(true, true, GameApplication.PlayerInput)
		{
            Alpha = 0f;

			// A one-pixel texture tinted black at 75% opacity; LoadContent scales it to the back
			// buffer size so it covers the screen.
			_backgroundImage = new Image("Textures/UI/1pixel") {Color = Color.Black*0.75f};
			_controlsExplainedImage = new Image("Textures/UI/LannoRix_HowTo");
            
			Add(_backgroundImage);
            Add(_controlsExplainedImage);

			var viewportWidth = Application.Graphics.GraphicsDevice.Viewport.Width;
			var backBufferHeight = Application.Graphics.PreferredBackBufferHeight;

			// The button sits 360 pixels left of the viewport's right edge and 60 above the back
			// buffer's bottom; the label sits 40 pixels to its right and 3 lower.
			buttonB = new Image("Textures/Buttons/xboxControllerButtonB") {X = viewportWidth - 360, Y = backBufferHeight - 60};
			textB = new Label(GameConfig.DefaultFont, "Press") { X = viewportWidth - 320, Y = backBufferHeight - 60 + 3, Text = "BACK"};

		    Add(buttonB);
		    Add(textB);
		}
        
		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			catalogue.Add(_backgroundImage);
            _backgroundImage.Scale = new Vector2(Application.Graphics.PreferredBackBufferWidth, Application.Graphics.PreferredBackBufferHeight);
            catalogue.Add(_controlsExplainedImage);

			catalogue.Add(buttonB);
			catalogue.Add(textB);
		}

        public void UnloadContent(IContentCatalogue catalogue)
		{
		}
	}
}
