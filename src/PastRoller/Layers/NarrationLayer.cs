/*
 * Plays one narration slide: a background texture panned across the screen and a series of texts
 * shown one at a time with fades, optionally with an "N / 5" counter. The caller loads content,
 * calls Activate and then calls Next to advance. Next returns false when the texts run out or, in
 * regular levels without full life, when the life count is spent. BeginDraw advances the pan and
 * fade state each frame and Draw renders it with point sampling. Texts may carry [b]…[/b] and
 * [color:#hex]…[/color] markup, which DrawTextLine splits and measures recursively.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PastRoller.Game;
using PastRollerSharedContent;
using Application = Indiefreaks.Xna.Core.Application;

namespace PastRoller.Layers
{
	public class NarrationLayer : Layer, IContentHost
	{
		private bool _isActivated;
	    private readonly int level;
	    private readonly int _initialLife;
	    private int _life;
	    private bool _isPerfectLife;

		private SpriteBatch _spriteRenderer;
	    private bool _fadeActive;
        private float _transitionDuration;
        private float _transitionTime;
        /// <summary>
        /// Current text opacity, which DrawTextLine multiplies into the text color; BeginDraw moves
        /// it between _fromTransitionAlpha and _toTransitionAlpha.
        /// </summary>
        private float _transitionAlpha;

        private float _fromTransitionAlpha;
        private float _toTransitionAlpha;

		private Texture2D _backgroundTexture;

		private NarrationSlide slide;
        /// <summary>
        /// Top-left of the source rectangle cut from the background texture; moving it pans the
        /// image.
        /// </summary>
        private Vector2 imagePos;

        private float elapsedTime;
        private Dictionary<string, SpriteFont> fonts;
        /// <summary>
        /// List&lt;T&gt;.Enumerator is a struct, so it must stay a non-readonly field for MoveNext
        /// in Next to advance this stored copy.
        /// </summary>
        private List<NarrationText>.Enumerator _textsEnumerator;
	    private NarrationText currentNarrationText;
		private SpriteFont _defaultFont;

        private bool _showNarrationIndex;
        /// <summary>
        /// Starts at the life value and drops by one at each text change; Draw shows it only while
        /// it is above 0.
        /// </summary>
        private int _currentNarrationIndex;

        public NarrationLayer(GameState gameState, int level, int life, NarrationSlide slide, bool showNarrationIndex) : base(gameState)
		{
			_isActivated = false;

		    this.level = level;
		    _initialLife = life;
		    _life = life;
		    // With full life, the life countdown in Next is skipped entirely.
		    _isPerfectLife = _life == GameConfig.MAX_LIFE;

		    this.slide = slide;

            this.imagePos = this.slide.image.startPosition;

            this.elapsedTime = 0;
            this._textsEnumerator = this.slide.texts.GetEnumerator();
            // Positions the enumerator on the first text so that text shows before any call to
            // Next.
            this._textsEnumerator.MoveNext();
		    this.currentNarrationText = this._textsEnumerator.Current;

            this.fonts = new Dictionary<string, SpriteFont>();

		    _fadeActive = false;
            _fromTransitionAlpha = 0f;
            _toTransitionAlpha = 1f;
            // Alpha starts at 1 with no fade active, so the first text appears fully opaque.
            _transitionAlpha = 1f;

            if (showNarrationIndex)
            {
                _showNarrationIndex = showNarrationIndex;
                _currentNarrationIndex = life;
            }

            _spriteRenderer = new SpriteBatch(GameState.Application.GraphicsDevice);
		}

	    ~NarrationLayer()
	    {
            _spriteRenderer.Dispose();
            _textsEnumerator.Dispose();
	        if (this._backgroundTexture != null && !this._backgroundTexture.IsDisposed)
	        {
	            _backgroundTexture.Dispose();
	        }
	    }

		public void Activate()
		{
			_isActivated = true;
		}

		public void Deactivate()
		{
			// Clearing _isActivated first makes BeginDraw, Draw and Next skip their work, so they
			// stop touching the sprite batch and enumerator disposed here.
			_isActivated = false;
            _spriteRenderer.Dispose();
            _textsEnumerator.Dispose();
            if (this._backgroundTexture != null && !this._backgroundTexture.IsDisposed)
            {
                _backgroundTexture.Dispose();
            }
		}

		public bool Next()
		{
			var hasNext = false;
			if (_isActivated)
			{
			    // The enumerator advances now, but currentNarrationText is swapped only in the
			    // timer callback, so the old text keeps drawing while it fades out. In levels 1 to
			    // MAX_LEVEL without full life, each call spends one life and ends the narration at
			    // zero. With life 3, the first text plus two more are shown, and the third Next
			    // returns false.
			    hasNext = _textsEnumerator.MoveNext();
                if (1 <= level && level <= GameConfig.MAX_LEVEL && !_isPerfectLife)
                        if(--_life == 0) hasNext = false;

                if (hasNext)
                {
                    var fadeTime = 0.5f;

                    FadeOut(fadeTime);
                    // After the 0.5 s fade-out, the callback lowers the counter, starts a 0.5 s
                    // fade-in and shows the new text; Next has already returned true by then.
                    Timer.Create(fadeTime, false, tick =>
                    {
                        _currentNarrationIndex--;
                        FadeIn(fadeTime);
                        this.currentNarrationText = _textsEnumerator.Current;
                    });
                }
			}
			return hasNext;
		}

		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			// The background is optional; Draw skips it when none was loaded.
			if(!string.IsNullOrEmpty(slide.image.src))
			    _backgroundTexture = manager.Load<Texture2D>(slide.image.src);

			// _defaultFont is needed only for the counter, the one place Draw uses it.
			if (_showNarrationIndex)
			    _defaultFont = manager.Load<SpriteFont>(GameConfig.DefaultFont);

            // DrawColorFormattedText and DrawTextLine look fonts up by the keys "default" and "b",
            // so both must be loaded before drawing.
            fonts.Add("default", manager.Load<SpriteFont>(GameConfig.NarrationFont));
            fonts.Add("b", manager.Load<SpriteFont>(GameConfig.NarrationFontBold));
        }

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}

	    public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            if (_isActivated)
            {
                var delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
                elapsedTime += delta;
                
                // The source window moves from endPosition back to startPosition as
                // remainingFraction falls from 1 to 0 over movementTime. Example: start (0,0), end
                // (100,0) and movementTime 4 s give a remaining fraction of 0.75 at 1 s, so
                // imagePos is (75,0). Once movementTime has passed, imagePos is no longer updated.
                if (this.elapsedTime < this.slide.image.movementTime)
                {
                    var diff = slide.image.endPosition - slide.image.startPosition;
                    var remainingFraction = MathHelper.Lerp(1, 0, Math.Min(1, this.elapsedTime / this.slide.image.movementTime));
                    var diffMultiple = diff * remainingFraction;
                    this.imagePos = slide.image.startPosition + diffMultiple; 
                }

                if (this._fadeActive)
                {
                    this._transitionTime += delta;
                    // A fade-in gives alpha = progress and a fade-out gives alpha = 1 − progress,
                    // which holds because FadeIn and FadeOut only use 0 and 1. With a 0.5 s
                    // duration at 0.2 s, alpha is 0.4 when fading in and 0.6 when fading out.
                    if (this._toTransitionAlpha > this._fromTransitionAlpha)
                        this._transitionAlpha = (this._toTransitionAlpha - this._fromTransitionAlpha) * Math.Min(1, this._transitionTime / this._transitionDuration);
                    else
                    {
                        var diff = this._fromTransitionAlpha - this._toTransitionAlpha;
                        this._transitionAlpha = diff - (diff * Math.Min(1, this._transitionTime / this._transitionDuration));
                    }
                    // At the end, alpha is set to the target exactly and the timer is reset for
                    // the next fade.
                    if (this._transitionTime >= this._transitionDuration)
                    {
                        this._fadeActive = false;
                        this._transitionAlpha = this._toTransitionAlpha;
                        this._transitionTime = 0;
                    }
                }
                else
                {
                    // With no fade running, alpha holds the last target, so after a fade-out the
                    // text stays hidden until FadeIn.
                    this._transitionAlpha = this._toTransitionAlpha;
                }
            }
        }

		public override void Draw(GameTime gameTime)
		{
		    
            base.Draw(gameTime);

			if (_isActivated)
			{
                // Sets point sampling on the first eight sampler slots, matching the PointClamp
                // passed to Begin, so textures are drawn without filtering.
                for (var i = 0; i < 8; i++)
                {
                    Application.Graphics.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
                }

                _spriteRenderer.GraphicsDevice.Clear(GameState.Application.ClearDeviceColor);

                _spriteRenderer.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

			    if (_backgroundTexture != null)
			    {
                    // slide.image.height is a percentage of viewport height: 60 on a 720-pixel
                    // viewport gives 432. The source rectangle is the same size as the
                    // destination, so the texture is cropped 1:1 at imagePos rather than scaled.
                    var imgHeight = _spriteRenderer.GraphicsDevice.Viewport.Height * slide.image.height / 100;

                    _spriteRenderer.Draw(_backgroundTexture, new Rectangle(0, 0, _spriteRenderer.GraphicsDevice.Viewport.Width, imgHeight), new Rectangle((int)imagePos.X, (int)imagePos.Y, _spriteRenderer.GraphicsDevice.Viewport.Width, imgHeight), Color.White);
			    }

                if (this.currentNarrationText != null && !String.IsNullOrEmpty(currentNarrationText.text))
                {
                    // top is also a percentage of viewport height; X is 0 because
                    // DrawColorFormattedText centers each line itself.
                    var textTopY = _spriteRenderer.GraphicsDevice.Viewport.Height * currentNarrationText.top / 100;
                    DrawColorFormattedText(_spriteRenderer, this.fonts, this.currentNarrationText.text, new Vector2(0, textTopY), Color.White, this._transitionAlpha);
                }


                // The counter's X adds narrationCounterX to the viewport width, so it is an offset
                // from the right edge.
                if (this._showNarrationIndex && this._currentNarrationIndex > 0)
                {
                    var w = Application.Graphics.GraphicsDevice.Viewport.Width;
                    this._spriteRenderer.DrawString(this._defaultFont, this._currentNarrationIndex + " / 5", new Vector2(w + NarrationConfig.narrationCounterX, NarrationConfig.narrationCounterY), Color.White);
                }

			    _spriteRenderer.End();
			}
		}

        public static void DrawColorFormattedText(SpriteBatch spriteBatch, Dictionary<string, SpriteFont> fonts, string text, Vector2 position, Color color, float alpha)
        {
            // Lines are split on \n with empty lines dropped, so blank lines add no spacing. Each
            // line is centered by the default-font width of its markup-free text and placed 20
            // pixels below the previous one. For example, a 1280 viewport and a 400-pixel line
            // give a dx of 440.
            if (text.Contains("\n"))
            {
                var paragraphs = text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                int currentParagraph = 0;
                foreach (var paragraph in paragraphs)
                {
                    var cleanedText = CleanFormattedText(paragraph);
                    var dx = (spriteBatch.GraphicsDevice.Viewport.Width - fonts["default"].MeasureString(cleanedText).X) / 2.0f;
                    var posForLine = position + new Vector2(dx, currentParagraph * 20);
                    DrawTextLine(spriteBatch, fonts["default"], paragraph, posForLine, color, fonts, alpha);

                    currentParagraph++;
                }
            }
            else
            {
                var cleanedText = CleanFormattedText(text);
                var dx = (spriteBatch.GraphicsDevice.Viewport.Width - fonts["default"].MeasureString(cleanedText).X) / 2.0f;
                var posForLine = position + new Vector2(dx, 0);
                DrawTextLine(spriteBatch, fonts["default"], text, posForLine, color, fonts, alpha);
            }
            
        }

        public static void DrawTextLine(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, Dictionary<string, SpriteFont> fonts, float alpha )
        {
            // The last [color:…] tag is handled first. The text splits into the part before it,
            // the colored span and the rest, each drawn recursively, so earlier tags in the
            // leading part are resolved by the recursive call. Each part starts at the measured
            // width of the cleaned text before it.
            var index = text.LastIndexOf("[color:");

            if (index != -1)
            {
                var colorStart = index + "[color:".Length;
                var colorEnd = text.IndexOf("]", colorStart);
                var colorCloseTag = text.IndexOf("[/color]", colorEnd + 1);
                var colorValue = text.Substring(colorStart, colorEnd - colorStart);

                // A missing [/color] or an empty value between "color:" and "]" ends in the
                // "Malformed text" exception.
                if (colorEnd != -1 && colorCloseTag != -1 && String.IsNullOrEmpty(colorValue) == false)
                {
                    var baseLine = text.Substring(0, index);
                    var coloredLine = text.Substring(colorEnd + 1, colorCloseTag - colorEnd - 1);
                    var endLine = text.Substring(colorCloseTag + "[/color]".Length);
                    var baseLineCleaned = CleanFormattedText(baseLine);
                    var coloredLineCleaned = CleanFormattedText(coloredLine);


                    DrawTextLine(spriteBatch, font, baseLine, position, color, fonts, alpha);
                    DrawTextLine(spriteBatch, font, coloredLine,
                        position + new Vector2(font.MeasureString(baseLineCleaned).X, 0), colorValue.ToColor(), fonts, alpha);
                    DrawTextLine(spriteBatch, font, endLine,
                        position + new Vector2(font.MeasureString(baseLineCleaned + coloredLineCleaned).X, 0), color,
                        fonts, alpha);
                }
                else
                {
                    throw new Exception("Malformed text");
                }
            }
            else
            {
                // Once no color tags remain, the last [b]…[/b] span is split off the same way and
                // drawn with the "b" font, so "a [b]x[/b] c" draws "a ", then a bold "x", then "
                // c".
                var indexForBold = text.LastIndexOf("[b]");

                if (indexForBold != -1)
                {
                    var indexBoldEnd = text.IndexOf("[/b]", indexForBold + 3);
                    if (indexBoldEnd != -1)
                    {
                        var baseLine = text.Substring(0, indexForBold);
                        var boldLine = text.Substring(indexForBold + 3, indexBoldEnd - indexForBold - 3);
                        var endLine = text.Substring(indexBoldEnd + "[/b]".Length);

                        var baseLineCleaned = CleanFormattedText(baseLine);
                        var boldLineCleaned = CleanFormattedText(boldLine);

                        DrawTextLine(spriteBatch, font, baseLine, position, color, fonts, alpha);
                        // The bold span is measured with the bold font, so the text after it
                        // starts where the bold text ends.
                        DrawTextLine(spriteBatch, fonts["b"], boldLine, position + new Vector2(font.MeasureString(baseLineCleaned).X, 0), color, fonts, alpha);
                        DrawTextLine(spriteBatch, font, endLine, position + new Vector2(font.MeasureString(baseLineCleaned).X + fonts["b"].MeasureString(boldLineCleaned).X, 0), color, fonts, alpha);
                        // Returning here stops the raw text, tags included, from also being drawn
                        // below.
                        return;
                    }
                    else
                    {
                        throw new Exception("Malformed text");
                    }
                }

                // Only text without tags reaches this point; multiplying the color by alpha
                // applies the current fade.
                spriteBatch.DrawString(font, text, position, color*alpha);
            }
        }
        public static string CleanFormattedText(string text)
    {
        // Removes [/color], any [color:#…] tag (only those with # after the colon), [b] and [/b],
        // so widths are measured on visible text; "[color:#00FF00]go[/color]" becomes "go".
        var outText = Regex.Replace(text.Replace("[/color]", ""), @"\[color:#([^\[]*)\]", "");
        outText = outText.Replace("[/b]", "").Replace("[b]", "");

        return outText;
    }

    public void FadeIn(float length)
    {
        // Starts a 0→1 fade that BeginDraw advances each frame; it replaces any fade in progress
        // and restarts from zero progress.
        _fadeActive = true;
        _fromTransitionAlpha = 0f;
        _toTransitionAlpha = 1f;
        _transitionDuration = length;
        _transitionTime = 0;
    }

    public void FadeOut(float length)
    {
        _fadeActive = true;
        _fromTransitionAlpha = 1f;
        _toTransitionAlpha = 0f;
        _transitionDuration = length;
        _transitionTime = 0;
    }
	}
}
