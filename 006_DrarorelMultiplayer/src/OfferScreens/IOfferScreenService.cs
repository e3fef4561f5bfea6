/*
 * Declares a service that confirms an offer screen, given by short ID, was shown.
 */
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.OfferScreens
{
    public interface IOfferScreenService : IService
    {
        void ConfirmDisplay(short offerScreenID, CompletionHandler<NullObject> completionHandler = null);
    }
}
