/*
 * Controller event that wraps StarsChangeEventData and passes it to handlers unchanged.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Events.User
{
    internal class StarsChangeServerEvent : AbstractControllerEvent
    {
        public StarsChangeEventData Data;

        public StarsChangeServerEvent (StarsChangeEventData data)
        {
            Data = data;
        }
    }
}
