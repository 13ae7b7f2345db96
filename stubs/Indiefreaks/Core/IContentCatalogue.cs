// Stand-in for the Indiefreaks Game Framework (IGF): the list of content hosts a loader works through.
namespace Indiefreaks.Xna.Core
{
    public interface IContentCatalogue
    {
        void Add(IContentHost host);
    }
}
