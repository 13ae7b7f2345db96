/*
 * A menu button for one level with a locked look and an unlocked look; it reacts to clicks only
 * when unlocked. The constructor builds a locked and an unlocked skin pair. LoadContent loads all
 * four skins and picks a pair from the locked flag, and Unlock switches pairs later. An unlocked
 * click plays feedback, blinks the selected skin for one second and only then runs the base click.
 */
using Indiefreaks.Xna;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PastRoller.UI
{
    public class LevelSelectionButton : Button
    {
        #region Field Declarations...

        /// <summary>
        /// The blink alternates the selected skin's text between these two colours, and NormalColor
        /// is restored when the blink ends.
        /// </summary>
        private static readonly Color NormalColor      = Color.White;
        private static readonly Color BlinkColor       = Color.Aquamarine;

        private readonly ButtonSkin    _lockedSkinNormal;
        private readonly ButtonSkin    _lockedSkinSelected;
        private readonly ButtonSkin    _unlockedSkinNormal;
        private readonly ButtonSkin    _unlockedSkinSelected;
        private readonly int           _level;
        /// <summary>
        /// Starts at the constructor's value, and only Unlock clears it; OnClicked and LoadContent
        /// read it.
        /// </summary>
        private          bool          _locked;

        #endregion

        #region Property methods...

        public int Tag { get; set; }

        #endregion

        #region Constructors...

        /// <summary>
        /// level names the unlocked textures: level 3 gives "Textures/UI/LannoRix_SelectLevel3" and
        /// "Textures/UI/LannoRix_SelectLevel3_Over". Both locked skins share one texture and differ
        /// only in alpha: 1 when normal, 0.5 when selected. No skin is applied here; LoadContent
        /// does that.
        /// </summary>
        public LevelSelectionButton(int level, bool locked)
            : base(GameConfig.DefaultFont, "")
        {
            _level                = level;
            _locked               = locked;

            // Level selection skins
            _lockedSkinNormal   = new ButtonSkin("Textures/UI/LannoRix_Level_Locked", GameConfig.DefaultFont)
                                        {
                                            BackgroundTextureAlpha = 1, 
                                            TextOffset = new Vector2(0, 0)
                                        };

            _lockedSkinSelected = new ButtonSkin("Textures/UI/LannoRix_Level_Locked", GameConfig.DefaultFont)
                                        {
                                            BackgroundTextureAlpha = .5f, 
                                            TextOffset = new Vector2(0, 0)
                                        };

            _unlockedSkinNormal = new ButtonSkin("Textures/UI/LannoRix_SelectLevel" + level, GameConfig.DefaultFont)
                                        {
                                            BackgroundTextureAlpha = 1, 
                                            TextOffset = new Vector2(0, 0)
                                        };

            _unlockedSkinSelected = new ButtonSkin("Textures/UI/LannoRix_SelectLevel" + level + "_Over", GameConfig.DefaultFont)
                                        {
                                            BackgroundTextureAlpha = 1, 
                                            TextOffset = new Vector2(0, 0)
                                        };
        }

        /// <summary>
        /// Once LoadContent has run, the unlocked skins already hold their textures and fonts, so
        /// swapping needs no loading. Clearing the flag also lets clicks through.
        /// </summary>
        public void Unlock()
        {
            _locked = false;
            Normal = _unlockedSkinNormal;
            Selected = _unlockedSkinSelected;
        }

        /// <summary>
        /// A click on a locked button is ignored, with no sound. The parent is cast to Screen, so
        /// the button must sit directly in one.
        /// </summary>
        public override void OnClicked()
        {
            if (!_locked)
            {

                ((Screen)Parent).HasFocus = false;

                var appli = (GameApplication)Application.Instance;
                appli.SoundAndVibrationOnButtonClick();

                float blinkPeriod = 0.1f;
                bool repeat = true;

                // Every 0.1 seconds, swaps the selected skin's text between white and aquamarine
                // and its background alpha between 1 and 0, then redraws. Alpha starts at 1, so
                // the first tick hides the background.
                var blinkTimer = Timer.Create(blinkPeriod, repeat, delegate(Timer tick)
                {
                    Selected.TextColor = Selected.TextColor == NormalColor ? BlinkColor : NormalColor;
                    Selected.BackgroundTextureAlpha = Selected.BackgroundTextureAlpha == 0 ? 1 : 0;
                    Invalidate();
                });

                // After one second, the repeating timer stops and base.OnClicked runs, so the
                // click action comes after the blink, not at the moment of the click.
                Timer.Create(1.0f, false, delegate(Timer tick)
                {
                    blinkTimer.Stop();
                    // The text colour and background alpha go back to the skin's values.
                    Selected.TextColor = NormalColor;
                    Selected.BackgroundTextureAlpha = 1;
                    base.OnClicked();
                });
            }
        }

        protected override void OnFocusAcquired()
        {
            base.OnFocusAcquired();
            // Redraws after the base call, then plays the focus sound and vibration on every focus
            // gain.
            Invalidate();

            var appli = (GameApplication)Application.Instance;
            appli.SoundAndVibrationOnButtonFocus();
        }

        /// <summary>
        /// Loads the texture and font of each skin whose path is non-empty, locked and unlocked
        /// alike, so Unlock can switch skins later without loading. The skin pair is chosen from
        /// the locked flag only after loading, and Refresh applies it with the graphics device.
        /// </summary>
        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // LockedSkinNormal
            if (!string.IsNullOrEmpty(_lockedSkinNormal.BackgroundTexturePath))
            {
                _lockedSkinNormal.BackgroundTexture = manager.Load<Texture2D>(_lockedSkinNormal.BackgroundTexturePath);
            }

            // LockedSkinSelected
            if (!string.IsNullOrEmpty(_lockedSkinSelected.BackgroundTexturePath))
            {
                _lockedSkinSelected.BackgroundTexture = manager.Load<Texture2D>(_lockedSkinSelected.BackgroundTexturePath);
            }


            // UnlockedSkinNormal
            if (!string.IsNullOrEmpty(_unlockedSkinNormal.BackgroundTexturePath))
            {
                _unlockedSkinNormal.BackgroundTexture = manager.Load<Texture2D>(_unlockedSkinNormal.BackgroundTexturePath);
            }

            // UnlockedSkinSelected
            if (!string.IsNullOrEmpty(_unlockedSkinSelected.BackgroundTexturePath))
            {
                _unlockedSkinSelected.BackgroundTexture = manager.Load<Texture2D>(_unlockedSkinSelected.BackgroundTexturePath);
            }



            // LockedSkinNormal
            if (!string.IsNullOrEmpty(_lockedSkinNormal.FontPath))
            {
                _lockedSkinNormal.Font = manager.Load<SpriteFont>(_lockedSkinNormal.FontPath);
            }

            // LockedSkinSelected
            if (!string.IsNullOrEmpty(_lockedSkinSelected.FontPath))
            {
                _lockedSkinSelected.Font = manager.Load<SpriteFont>(_lockedSkinSelected.FontPath);
            }


            // UnlockedSkinNormal
            if (!string.IsNullOrEmpty(_unlockedSkinNormal.FontPath))
            {
                _unlockedSkinNormal.Font = manager.Load<SpriteFont>(_unlockedSkinNormal.FontPath);
            }

            // UnlockedSkinSelected
            if (!string.IsNullOrEmpty(_unlockedSkinSelected.FontPath))
            {
                _unlockedSkinSelected.Font = manager.Load<SpriteFont>(_unlockedSkinSelected.FontPath);
            }

            if (_locked)
            {
                Normal = _lockedSkinNormal;
                Selected = _lockedSkinSelected;
            }
            else
            {
                Normal = _unlockedSkinNormal;
                Selected = _unlockedSkinSelected;
            }
            
            ((IGuiElement)this).Refresh(Application.Graphics.GraphicsDevice);
        }

        #endregion
    }
}
