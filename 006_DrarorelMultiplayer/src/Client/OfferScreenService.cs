/*
 * Sends the offer screen ID through the inherited Invoke as "OfferScreen.ConfirmDisplay",
 * reporting only through the optional completion handler.
 */
using Drarorel.Multiplayer.OfferScreens;
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.Client
{
    public class OfferScreenService : ServiceBase, IOfferScreenService
    {
        public void ConfirmDisplay(short offerScreenID, CompletionHandler<NullObject> completionHandler = null)
        {
            Invoke("OfferScreen.ConfirmDisplay", completionHandler, offerScreenID);
        }
    }
}
