/*
 * Reacts to a product change for any user. If the product ID matches a cue definition, the cue
 * goes to the owner's inventory or to the opponent's match record, and a CueChangedEvent fires. A
 * UserProductChangedEvent fires in every case, cue or not.
 */
using Drarorel.Net;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Content;
using Assets.Scripts.Utils;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventProcessors;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Events.Club;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    internal class UserProductChangedEventProcessor : SingleEventProcessor<UserProductChangedServerEvent>
    {
        public UserProductChangedEventProcessor()
        {
        }


        public override void ProcessEvent(UserProductChangedServerEvent e)
        {
            // Only the product ID is checked against the cue definitions, and a new Cue is built
            // from the server product.
            bool isCue = Pool.Defs.Cues.GetItemById(e.Data.Product.ProductID) != null;
            if (isCue)
            {
                Cue cue = new Cue(e.Data.Product);
                // For the owner, the match cue is taken from ActiveCue after the inventory update,
                // not from the changed cue itself. If the user is neither player, only the events
                // fire.
                if (Pool.Model.Match.GetOwner().UserID == e.Data.UserID)
                {                    
                    Pool.Model.Inv.UpdateCue(cue);
                    Pool.Model.Match.GetOwner().Cue = Pool.Model.Owner.ActiveCue;
                }
                else if (Pool.Model.Match.GetOpponent().UserID == e.Data.UserID)
                {
                    Pool.Model.Match.GetOpponent().Cue = cue;
                }
                Pool.Observer.FireEvent(new CueChangedEvent(cue));
            }

            Pool.Observer.FireEvent(new UserProductChangedEvent(e.Data.UserID, e.Data.Product));
        }
    }
}
