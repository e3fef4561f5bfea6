/*
 * A context that is told when the application starts and stops, and is given the old and new
 * values whenever the application status or the connection status changes.
 */
using Drarorel.Net;

namespace Drarorel.Context
{
    public interface IApplicationAwareContext : IContext
    {
        void OnApplicationStart();

        void OnApplicationStop();

        void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus);

        void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus);
    }
}
