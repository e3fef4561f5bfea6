using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Events.User
{
    /// <summary>
    /// Dispatched when a user's product changed (because of paying for it or losing the bet).
    /// </summary>
    internal class UserProductChangedServerEvent : AbstractControllerEvent
    {
        /// <summary>
        /// Server-side counterpart of UserProductChangedEvent, routed through the controller.
        /// </summary>
        public UserProductChangeEventData Data;

        public UserProductChangedServerEvent(UserProductChangeEventData data)
        {
            Data = data;
        }
    }
}
