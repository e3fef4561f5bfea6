/*
 * Event carrying the previous and the new connection status, so listeners can react to the
 * specific transition between them.
 */
using Drarorel.Net;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class ConnectionStatusChangedEvent : AbstractEvent
    {
        public ConnectionStatus OldStatus;
        public ConnectionStatus NewStatus;

        public ConnectionStatusChangedEvent(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }
}
