/*
 * Controller event that reports a connection status change. It keeps both the previous and the new
 * ConnectionStatus, so handlers can react to the particular transition rather than only the end
 * state.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Net;

namespace Assets.Scripts.Pool.Events.Platform
{
    /// <summary>
    /// The Platform <see cref="IConnection"/> changes status.
    /// </summary>
    public class ConnectionStatusChangedServerEvent : AbstractControllerEvent
    {
        public ConnectionStatus OldStatus;
        public ConnectionStatus NewStatus;

        public ConnectionStatusChangedServerEvent(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }
}
