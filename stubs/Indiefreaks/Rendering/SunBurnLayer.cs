// Stand-in for the Indiefreaks Game Framework (IGF): a layer holding a SunBurn scene; no scene file is read.
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Rendering
{
    public class SunBurnLayer : Layer, IContentHost
    {
        public SunBurnLayer(GameState gameState, string repositoryPath, string scenePath)
            : base(gameState)
        {
            Repository = new ContentRepository();
        }

        public ContentRepository Repository { get; private set; }

        public virtual void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }
    }
}
