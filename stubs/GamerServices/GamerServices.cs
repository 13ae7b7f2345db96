// Stand-in for XNA GamerServices (Microsoft.Xna.Framework.GamerServices): the Xbox guide and
// marketplace. The game is always in trial unless a test's own call sets SimulateTrialMode to
// false; the marketplace never completes a purchase.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
