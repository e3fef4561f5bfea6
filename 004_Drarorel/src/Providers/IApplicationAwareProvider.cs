/*
 * Lifecycle callbacks for a context: suspend and resume notices, resume arguments, and application
 * and connection status changes reported as an old and a new value.
 */
using Drarorel.Context;
using Drarorel.Net;
using Drarorel.Runtime;

namespace Drarorel.Providers {

    public interface IApplicationAwareProvider : IContext {
        void OnApplicationSuspend();

        void OnApplicationSuspended();

        void OnApplicationResume();

        void OnApplicationResumed(ApplicationResumeArgs args);

        void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus);

        void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus);
    }
}
