// Stand-in for the Indiefreaks Game Framework (IGF): the SunBurn manager that runs and draws the GUI screens.
using System;
using System.Collections.Generic;
using System.Linq;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering.Gui
{
    public interface IGuiManager : IUpdatableManager
    {
        void AddScreen(Screen screen);

        void RemoveScreen(Screen screen);

        /// <summary>
        /// Draws the visible screens over the scene; called by Application's Draw.
        /// </summary>
        void Render(GameTime gameTime);
    }

    /// <summary>
    /// Keeps screens in the order they were added: focused visible screens get the input, and the visible
    /// ones are updated and drawn in that order.
    /// </summary>
    public class GuiManager : IGuiManager
    {
        private readonly List<Screen> _screens = new List<Screen>();
        private SpriteBatch _spriteBatch;

        public GuiManager(IManagerServiceProvider sceneInterface)
        {
        }

        public Type ManagerType
        {
            get { return typeof(IGuiManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public void AddScreen(Screen screen)
        {
            _screens.Add(screen);
        }

        public void RemoveScreen(Screen screen)
        {
            _screens.Remove(screen);
        }

        public void Update(GameTime gameTime)
        {
            // The focused screens are picked first, so a screen focused by this frame's input waits for the next.
            var screens = _screens.ToArray();
            foreach (var screen in screens.Where(screen => screen.IsVisible && screen.HasFocus).ToArray())
            {
                if (screen.HasFocus)
                    screen.HandleInput(screen.PlayerInput ?? Application.Input.GetPlayerInput(PlayerIndex.One), gameTime);
            }
            foreach (var screen in screens.Where(screen => screen.IsVisible))
                screen.Update(gameTime);
        }

        public void Render(GameTime gameTime)
        {
            var device = Application.Instance.GraphicsDevice;
            // Controls draw into their own render targets; the back buffer must keep the scene meanwhile.
            device.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            if (_spriteBatch == null)
                _spriteBatch = new SpriteBatch(device);

            foreach (var screen in _screens.Where(screen => screen.IsVisible).ToArray())
            {
                screen.Refresh(device);
                ((IGuiElement)screen).Render(_spriteBatch);
            }
        }

        public void Unload()
        {
            Clear();
        }

        public void Clear()
        {
            _screens.Clear();
        }
    }
}
