/*
 * Shows a buy screen for the trial version, with an unlock button and a return button over a
 * background image, plus controller button hints. The unlock button opens the Marketplace for the
 * screen's player unless the Guide is already shown, then puts focus back on itself. The return
 * button and the back button both raise PurchaseCancelled. Each Update checks Guide.IsTrialMode
 * and raises PurchaseCompleted once the game is no longer a trial.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;


namespace PastRoller.UI
{
	public class XboxTrialMenu : Screen, IContentHost
	{
		#region Fields

		readonly Image _backgroundImage;
		MenuButton _buyGameMenuItem;
		MenuButton _cancelMenuItem;

		#endregion

		/// <summary>
		/// cancel purchase event
		/// </summary>
		public event System.EventHandler PurchaseCancelled;

		/// <summary>
		/// purchase completed event
		/// </summary>
		public event System.EventHandler PurchaseCompleted;

		public XboxTrialMenu() : base( true, true, GameApplication.PlayerInput )
		{
			Alpha = 0;

			// Set the background image for this screen.
			_backgroundImage = new Image( "Textures/UI/BuyScreen" );

			// Create menu entries buttons
			_buyGameMenuItem = new MenuButton( "UNLOCK FULL GAME", false ) { X = HUDConfig.buyMenuBuyButtonX, Y = HUDConfig.buyMenuBuyButtonY };
			_buyGameMenuItem.Clicked += OnBuyGameMenuItemClickked;

			_cancelMenuItem = new MenuButton( "RETURN TO MAIN MENU", false ) { X = HUDConfig.buyMenuCancelButtonX, Y = HUDConfig.buyMenuCancelButtonY };
			_cancelMenuItem.Clicked += OnCancelMenuItemClicked;
			// The back button shares the cancel handler, so both raise PurchaseCancelled with this
			// screen as sender.
			BackButtonPressed += OnCancelMenuItemClicked;

			// Add entries
			Add( _backgroundImage );
			Add( _buyGameMenuItem );
			Add( _cancelMenuItem );

			int screenWidth = Application.Graphics.GraphicsDevice.Viewport.Width;
			int screenHeight = Application.Graphics.GraphicsDevice.Viewport.Height;
			// Hints are placed 60 pixels above the bottom edge, near the right side. Each label
			// sits 40 pixels right of its icon and 3 pixels lower.
			buttonA = new Image( "Textures/Buttons/xboxControllerButtonA" ) { X = screenWidth - 180, Y = screenHeight - 60 };
			buttonB = new Image( "Textures/Buttons/xboxControllerButtonB" ) { X = screenWidth - 360, Y = screenHeight - 60 };
			textA = new Label( GameConfig.DefaultFont, "NEXT" ) { X = screenWidth - 140, Y = screenHeight - 60 + 3 };
			textB = new Label( GameConfig.DefaultFont, "BACK" ) { X = screenWidth - 320, Y = screenHeight - 60 + 3 };
			Add( buttonA );
			Add( buttonB );
			Add( textA );
			Add( textB );
		}

		void OnCancelMenuItemClicked( object sender, System.EventArgs e )
		{
			if ( PurchaseCancelled != null ) PurchaseCancelled( this, System.EventArgs.Empty );
		}

		void OnBuyGameMenuItemClickked( object sender, System.EventArgs e )
		{
			// Skips opening the Marketplace while the Guide is already shown.
			if ( !Guide.IsVisible ) Guide.ShowMarketplace( PlayerInput.PlayerIndex );

			// Restore the focus on the unlock button.
			HasFocus = true;
			// Focus goes back to the unlock button after the Marketplace call, so it stays
			// selected when the player returns.
			_buyGameMenuItem.SetFocus();
		}

		#region Implementation of IContentHost

		readonly Image buttonA;
		readonly Image buttonB;
		readonly Label textA;
		readonly Label textB;

		public void LoadContent( IContentCatalogue catalogue, ContentManager manager )
		{
			catalogue.Add( _backgroundImage );
			catalogue.Add( _buyGameMenuItem );
			catalogue.Add( _cancelMenuItem );
			catalogue.Add( buttonA );
			catalogue.Add( buttonB );
			catalogue.Add( textA );
			catalogue.Add( textB );
		}

		public void UnloadContent( IContentCatalogue catalogue )
		{
		}

		#endregion

		/// <summary>
		/// raises the purchase completed event once the game is unlocked
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Update( GameTime gameTime )
		{
			base.Update( gameTime );

			// No flag is kept. PurchaseCompleted is raised on every Update in which trial mode is
			// off, for as long as this screen keeps being updated.
			if ( !Guide.IsTrialMode )
			{
				// Exit the trial game screen if the user unlocked the game
				if ( PurchaseCompleted != null ) PurchaseCompleted( this, System.EventArgs.Empty );
			}
		}
	}
}
