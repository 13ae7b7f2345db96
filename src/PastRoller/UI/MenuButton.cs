using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Color = Microsoft.Xna.Framework.Color;

namespace PastRoller.UI
{
    /// <summary>
    /// Menu entry that blinks for one second when chosen and only then raises Clicked.
    /// </summary>
    public class MenuButton : Button
    {
        private static readonly Color NormalColor = Color.White;
        private static readonly Color BlinkColor = Color.Aquamarine;

        private bool _locked;

        public int Tag { get; set; }

        public MenuButton(string text, bool locked) : base(GameConfig.DefaultFont, text)
        {
            _locked = locked;

            Selected = new ButtonSkin("Textures/UI/SelectedMenuItemBackground", GameConfig.DefaultFont)
                           {
                               BackgroundTextureAlpha = 0.75f,
                               TextOffset = new Vector2(-68, -20),
                               TextColor = NormalColor
                           };

            Normal.TextColor = NormalColor;
            Normal.TextOffset = new Vector2(-68, -24);
        }

        public override void OnClicked()
        {
            // Parent must be a Screen; its focus is taken away so no other entry can be chosen
            // during the blink.
            if (_locked) return;
            ((Screen) Parent).HasFocus = false;
            GameApplication app = (GameApplication) Application.Instance;
            app.SoundAndVibrationOnButtonClick();
            const float BlinkPeriod = 0.1f;
            bool repeat = true;

            // Every 0.1 seconds the text colour and background alpha toggle, giving about ten
            // toggles before the one second timer stops them.
            Timer blinkTimer = Timer.Create(BlinkPeriod, repeat,
                                tick =>
                                    {
                                        Selected.TextColor = Selected.TextColor == NormalColor ? BlinkColor : NormalColor;
                                        // The background starts at 0.75, so the first tick sets it
                                        // to 0 and later ticks switch between 0 and 1.
                                        Selected.BackgroundTextureAlpha = Selected.BackgroundTextureAlpha == 0f ? 1f : 0f;
                                        Invalidate();
                                    });

            Timer.Create(1.0f, false,
                         tick =>
                             {
                                 blinkTimer.Stop();
                                 Selected.TextColor = NormalColor;
                                 Selected.BackgroundTextureAlpha = 0.75f;
                                 // The real click is raised only after the blink ends, so
                                 // subscribers react one second after the press.
                                 base.OnClicked();
                             });
        }

        protected override void OnFocusAcquired()
        {
            base.OnFocusAcquired();
            Invalidate();
            // Hidden buttons can take focus without playing the focus sound or vibration.
            if (IsVisible)
            {
                GameApplication app = (GameApplication) Application.Instance;
                app.SoundAndVibrationOnButtonFocus();
            }
        }
    }
}
