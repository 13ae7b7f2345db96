using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using PastRoller.Logic;

namespace PastRoller.SceneEntities
{
    /// <summary>
    /// Closes the trail of a start marker: it completes when the ball reaches it while the start
    /// marker's button is still held, and banks the trail's live points. The start marker counts the
    /// action: the end marker adds no success, and passed without the trail it costs no heart.
    /// </summary>
    public abstract class EndMarker : Marker
    {
        protected override bool CountsAction
        {
            get { return false; }
        }

        protected override bool IsInputTriggered(Player player)
        {
            return player.OnTrail && GetInputButton().IsDown;
        }

        public override void CompleteMarker(Vector3 position)
        {
            if (State != MarkerState.Waiting)
                return;

            ((PlayGameState)Application.GameState).Player.OnTrail = false;
            base.CompleteMarker(position);
        }
    }
}
