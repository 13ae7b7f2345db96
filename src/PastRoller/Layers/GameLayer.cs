/*
 * Loads one level's scene and lighting environment. The level number comes from the PlayGameState
 * passed in, and the base layer gets content and scene names built from it. LoadContent then
 * applies that level's SceneEnvironment to the active camera, and the GUI is cleared once loading
 * completes.
 */
using System;

using Indiefreaks.Xna;
using Indiefreaks.Xna.Rendering.Camera;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework.Content;

using SynapseGaming.LightingSystem.Rendering;
using Indiefreaks.Xna.Core;
using Application = Indiefreaks.Xna.Core.Application;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Gui;

using PastRoller.Managers;
using PastRoller.Game;

namespace PastRoller.Layers
{
    public class GameLayer : SunBurnLayer
    {
        /// <summary>
        /// gameState must be a PlayGameState, or the casts throw. Level 2 gives content
        /// "Content-Level2" and scene "Scenes/Scene_Level2".
        /// </summary>
        public GameLayer(GameState gameState)
            : base(gameState, "Content-Level" + ((PlayGameState)gameState).Level, "Scenes/Scene_Level" + ((PlayGameState)gameState).Level)
        {
            base.GameState.LoadingCompleted += OnLoadingComplete;
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            base.LoadContent(catalogue, manager);
            // Runs after base.LoadContent. The far plane is then set to the environment's
            // VisibleDistance, which requires the active camera to be a Camera3D.
            base.GameState.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment = manager.Load<SceneEnvironment>("Environment/Environment_Level" + ((PlayGameState)base.GameState).Level);
            ((Camera3D)base.GameState.SunBurn.GetManager<ICameraManager>().ActiveCamera).FarPlaneDistance = base.GameState.SunBurn.GetManager<ICameraManager>().ActiveCamera.SceneEnvironment.VisibleDistance;
        }

        private void OnLoadingComplete(object sender, EventArgs e)
        {
            // Unsubscribes first, so only the first LoadingCompleted event clears the GUI.
            base.GameState.LoadingCompleted -= OnLoadingComplete;
            base.GameState.SunBurn.GetManager<IGuiManager>().Clear();
        }
    }
}
