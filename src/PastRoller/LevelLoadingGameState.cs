/*
 * Game state shown while either the menu or a level loads. Initialize starts the main theme, picks
 * the menu or level loading layer by comparing the level with NONE_LEVEL, adds the layer and fades
 * in from black. When loading completes, it schedules a timer with a 1.0 delay to call that
 * layer's RemoveUI, then hands the event to the base handler.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;

namespace PastRoller
{
    public class LevelLoadingGameState : LoadingGameState
    {
        //-----------------------------------------------------------------------------

        Layer _loadingLayer;
        /// <summary>
        /// The level number, or GameConfig.NONE_LEVEL when the menu is loading.
        /// </summary>
        int _level;

        //-----------------------------------------------------------------------------

        public LevelLoadingGameState(Application application, int level)
            : base("Loading", application)
        {
            _level = level;
        }

        //-----------------------------------------------------------------------------

        private bool disposed = false;
        /// <summary>
        /// The flag means the layer reference is cleared only once, while base.Dispose still runs
        /// on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _loadingLayer = null;
                }

                disposed = true;
            }
            base.Dispose(disposing);
        }

        //-----------------------------------------------------------------------------

        public override void Initialize()
        {
            (Application as GameApplication).PlayMainThemeSong();

            // NONE_LEVEL marks a menu load; any other value, including zero or negatives, is
            // treated as a level number.
            if (_level == GameConfig.NONE_LEVEL)
            {
                _loadingLayer = new Layers.MenuLoadingLayer(this);
            }
            else
            {
                _loadingLayer = new Layers.LevelLoadingLayer(this,_level);
            }
            AddLayer(_loadingLayer);

            Application.FadeIn(Color.Black, 1.0f);
        }

        //-----------------------------------------------------------------------------

        protected override void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            if (_level == GameConfig.NONE_LEVEL)
            {
                // The cast holds only because Initialize chose the layer with the same NONE_LEVEL
                // test. The lambda reads _loadingLayer when the timer fires, not when it is
                // created.
                Timer.Create(1.0f, false, tick => ((Layers.MenuLoadingLayer)_loadingLayer).RemoveUI());

            }
            else
            {
                Timer.Create(1.0f, false, tick => ((Layers.LevelLoadingLayer)_loadingLayer).RemoveUI());
            }
            // The base handler runs right away; the loading UI stays on screen until the timer
            // fires.
            base.OnGameStateLoadingCompleted(sender, e);
        }

        //-----------------------------------------------------------------------------
    }
}
