/*
 * Controller event that wraps AttractivityChangeEventData and passes it to handlers unchanged.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Events.User
{
    public class AttractivityChangedServerEvent : AbstractControllerEvent
    {
        public AttractivityChangeEventData Data;

        public AttractivityChangedServerEvent(AttractivityChangeEventData data)
        {
            Data = data;
        }
    }
}
