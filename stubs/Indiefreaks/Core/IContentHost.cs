// Stand-in for the Indiefreaks Game Framework (IGF): an object whose content a GameState loads.
using Microsoft.Xna.Framework.Content;

namespace Indiefreaks.Xna.Core
{
    public interface IContentHost
    {
        void LoadContent(IContentCatalogue catalogue, ContentManager manager);

        void UnloadContent(IContentCatalogue catalogue);
    }
}
