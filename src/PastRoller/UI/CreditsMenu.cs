/*
 * Builds a scrolling credits screen. Each credit line is split into centered labels stacked below
 * the bottom of the screen, and five logo images follow them, all over a dimmed full-screen
 * background. While the screen has focus, a timer moves every label and logo up by two pixels per
 * tick, and EndCredits is raised once the last label has passed above the top edge. The starting Y
 * of every element is stored when it is built, so losing focus can put them all back and stop the
 * timer; the next focus then scrolls from the bottom again. Controls become visible only when
 * LoadContent registers them with the catalogue.
 */
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.UI
{
	public class CreditsMenu : Screen, IContentHost
	{
		#region Fields

		Timer _scrollTimer = null;
		readonly Image _backgroundImage;
		readonly Image _bepuPhysicsImage;
		readonly Image _pmImage;
		readonly Image _ciriusImage;
		readonly Image _igfImage;
		readonly Image _sunBurnImage;
		readonly List<Label> _labels;
		/// <summary>
		/// Holds the starting Y values: one per label in creation order, then the five logos in pm,
		/// music, IGF, SunBurn, Bepu order. ResetPositions finds the logos by counting from the end
		/// of this list, so that order must hold.
		/// </summary>
		readonly List<int> _positions;

		/// <summary>
		/// Each entry is one source line, and semicolons split it into separate labels. An entry of
		/// only semicolons gives labels with empty text, so n semicolons reserve n+1 blank 25-pixel
		/// rows that the logos are later placed over.
		/// </summary>
		readonly string[] _creditsText = new string[]
		{
			"CREATED BY BRIGHTFORGE STUDIO:",
			"ALEX MORGAN (DESIGN/PROD);SAM TAYLOR (2D ART);CHRIS LEE (DEV);JORDAN BLAKE (3D ART)",
			"BRIGHTFORGE.EXAMPLE",
			" ",
			";;;;;;;",
			" ",
			"MUSIC KINDLY PROVIDED BY NOVAWAVE:",
			"SOUNDCLOUD.COM/NOVAWAVE",
			" ",
			";;;;;;;;;;",
			" ",
			"POWERED BY:",
			" ",
			";;;;;;;;;;;;;;;;;",
			" ",
			"SPECIAL THANKS TO:",
			"PAT KELLY (IGF);ROBIN HALE (LOCALIZATION);DANA REED (SFXR);CASEY WOOD (04B 03B FONT)",
			"JAMIE FOSTER (CHRIS'S WIFE);OUR FRIENDS AND FAMILIES",
			"THANK YOU FOR YOUR PATIENCE AND SUPPORT",
			"FREESOUND.ORG",
			"UNDER CREATIVE COMMON LICENSE;LIST OF USED SOUND EFFECTS @LANNORIX.EXAMPLE/FX",
			"AND ESPECIALLY YOU FOR PLAYING THE GAME! <3",
			" ",
			"COPYRIGHT 2012 BRIGHTFORGE STUDIO"
		};

		#endregion

		/// <summary>
		/// Raised when the last credit label has scrolled off the top of the screen
		/// </summary>
		public event System.EventHandler EndCredits;

		public CreditsMenu() : base( true, true, GameApplication.PlayerInput )
		{
			Alpha = 0;

			_backgroundImage = new Image( "Textures/UI/1pixel" ) { IsVisible = false, Color = Color.Black * 0.75f };
			_labels = new List<Label>();
			_positions = new List<int>();
			// Counts rows, not labels: it grows once per label and once more after each source
			// line, which leaves a blank row between entries. With a 720-pixel screen, the first
			// entry sits at 720, and the four parts of the second entry sit at 770, 795, 820 and
			// 845.
			int labelIndex = 0;
			int screenWidth = Application.Graphics.GraphicsDevice.Viewport.Width;
			// Labels start just below the visible area. The height comes from the preferred back
			// buffer, while the width comes from the viewport.
			int screenHeight = Application.Graphics.PreferredBackBufferHeight;

			for ( int i = 0; i < _creditsText.Length; i++ )
			{
				var text = _creditsText[ i ].Split( ';' );
				for ( int j = 0; j < text.Length; j++ )
				{
					var positon = screenHeight + labelIndex * 25;
					_positions.Add( positon );
					var credit = new Label( GameConfig.DefaultFont, text[ j ] ) { IsVisible = false, Y = positon };
					_labels.Add( credit );
					labelIndex++;
				}
				labelIndex++;
			}

			// studio logo
			_pmImage = new Image( "Textures/UI/CreditsPM" ) { IsVisible = false };
			// The first three logos sit at fixed offsets from the screen bottom, not at positions
			// derived from the label rows.
			var pmPosition = screenHeight + 250;
			_positions.Add( pmPosition );
			_pmImage.Y = pmPosition;

			_ciriusImage = new Image( "Textures/UI/CreditsMusic" ) { IsVisible = false };
			var ciriusPosition = screenHeight + 675;
			_positions.Add( ciriusPosition );
			_ciriusImage.Y = ciriusPosition;

			_igfImage = new Image( "Textures/UI/CreditsIGF" ) { IsVisible = false };
			var igfPosition = screenHeight + 1125;
			_positions.Add( igfPosition );
			_igfImage.Y = igfPosition;

			_sunBurnImage = new Image( "Textures/UI/CreditsSunBurn" ) { IsVisible = false };
			// The last two logos are stacked under the previous one, using its Height at
			// construction time plus a 25-pixel gap.
			var sunBurnPosition = _igfImage.Y + _igfImage.Height + 25;
			_positions.Add( sunBurnPosition );
			_sunBurnImage.Y = sunBurnPosition;

			_bepuPhysicsImage = new Image( "Textures/UI/CreditsBepu" ) { IsVisible = false };
			var bepuPosition = _sunBurnImage.Y + _sunBurnImage.Height + 25;
			_positions.Add( bepuPosition );
			_bepuPhysicsImage.Y = bepuPosition;

			// Add controls
			Add( _backgroundImage );
			foreach ( var label in _labels ) Add( label );
			Add( _pmImage );
			Add( _ciriusImage );
			Add( _igfImage );
			Add( _sunBurnImage );
			Add( _bepuPhysicsImage );

			// those elements doesn't need to be the first one as the back button
			// should be priviledged
			buttonB = new Image( "Textures/Buttons/xboxControllerButtonB" ) { X = screenWidth - 360, Y = screenHeight - 60 };
			textB = new Label( GameConfig.DefaultFont, "Press" ) { X = screenWidth - 320, Y = screenHeight - 60 + 3, Text = "BACK" };
			Add( buttonB );
			Add( textB );
		}

		#region Event Launcher

		void OnEndCredits( object sender, System.EventArgs e )
		{
			if ( EndCredits != null ) EndCredits( sender, e );
		}

		#endregion

		public override void OnFocusAcquired()
		{
			base.OnFocusAcquired();

			// At 2 pixels every 0.033 seconds, the credits move about 60 pixels per second.
			_scrollTimer = Timer.Create( 0.033f, true, tick =>
				{
				for ( int i = 0; i < _labels.Count; i++ )
					_labels[ i ].Y -= 2;

				_pmImage.Y -= 2;
				_ciriusImage.Y -= 2;
				_igfImage.Y -= 2;
				_sunBurnImage.Y -= 2;
				_bepuPhysicsImage.Y -= 2;

				// The last label holds the final credit line, and -25 is one row height above the
				// top edge.
				if(_labels[_labels.Count-1].Y < -25)
				{
					OnEndCredits(this,System.EventArgs.Empty);
				}
				} );
		}

		public override void OnFocusLost()
		{
			base.OnFocusLost();

			// Reset positions
			ResetPositions();

			// Stopping and clearing the timer here halts the scrolling while another screen has
			// focus.
			if ( _scrollTimer != null )
			{
				_scrollTimer.Stop();
				_scrollTimer = null;
			}
		}

		/// <summary>
		/// Restores every element to its start Y. Labels map one-to-one to the first entries of
		/// _positions, and the logos map to the last five.
		/// </summary>
		void ResetPositions()
		{
			for ( int i = 0; i < _labels.Count; i++ )
				_labels[ i ].Y = _positions[ i ];

			_pmImage.Y = _positions[ _positions.Count - 5 ];
			_ciriusImage.Y = _positions[ _positions.Count - 4 ];
			_igfImage.Y = _positions[ _positions.Count - 3 ];
			_sunBurnImage.Y = _positions[ _positions.Count - 2 ];
			_bepuPhysicsImage.Y = _positions[ _positions.Count - 1 ];
		}

		#region Implementation of IContentHost

		readonly Image buttonB;
		readonly Label textB;
		public void LoadContent( IContentCatalogue catalogue, ContentManager manager )
		{
			// Add elements
			_backgroundImage.IsVisible = true;
			// Controls start invisible in the constructor and are shown only here, when they are
			// registered with the catalogue.
			catalogue.Add( _backgroundImage );
			foreach ( var label in _labels )
			{
				catalogue.Add( label );
				label.IsVisible = true;
			}
			_pmImage.IsVisible = true;
			catalogue.Add( _pmImage );
			_ciriusImage.IsVisible = true;
			catalogue.Add( _ciriusImage );
			_igfImage.IsVisible = true;
			catalogue.Add( _igfImage );
			_sunBurnImage.IsVisible = true;
			catalogue.Add( _sunBurnImage );
			_bepuPhysicsImage.IsVisible = true;
			catalogue.Add( _bepuPhysicsImage );

			// scale background
			_backgroundImage.Scale = new Vector2( Application.Graphics.PreferredBackBufferWidth, Application.Graphics.PreferredBackBufferHeight );

			// center elements
			int screenCenterX = Application.Graphics.PreferredBackBufferWidth / 2;
			// Each label is centered using the font's measured width of its text.
			foreach ( var label in _labels )
				label.X = screenCenterX - (int)label.Font.MeasureString( label.Text ).X / 2;

		    _pmImage.X = screenCenterX - _pmImage.Width / 2;  
            _ciriusImage.X = screenCenterX - _ciriusImage.Width / 2;  
            _igfImage.X = screenCenterX - _igfImage.Width / 2;  
            _sunBurnImage.X = screenCenterX - _sunBurnImage.Width / 2;  
			_bepuPhysicsImage.X = screenCenterX - _bepuPhysicsImage.Width / 2;

			catalogue.Add( buttonB );
			catalogue.Add( textB );
		}

		public void UnloadContent( IContentCatalogue catalogue )
		{

		}
		#endregion
	}
}
