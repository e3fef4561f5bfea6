/*
 * Trace service that sends a collection of TraceEvent for a user ID and reports through a
 * CompletionHandler of NullObject.
 */
using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;

namespace Drarorel.Tracing.Services {
    public interface ITraceService : IService, IPoolable {

        void Send(long userID, Collection<TraceEvent> events, CompletionHandler<NullObject> completitionHandler);
    }
}
