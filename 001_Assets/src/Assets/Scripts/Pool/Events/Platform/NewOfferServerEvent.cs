/*
 * Controller event that wraps OfferScreenEventData and passes it to handlers unchanged.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Events.Platform
{
    internal class NewOfferServerEvent : AbstractControllerEvent
    {
        public OfferScreenEventData Data;

        public NewOfferServerEvent(OfferScreenEventData data)
        {
            Data = data;
        }
    }
}
