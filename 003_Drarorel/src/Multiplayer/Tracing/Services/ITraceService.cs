/*
 * Pooled service contract that sends one user's list of TraceEvent records and reports completion
 * through a CompletionHandler carrying NullObject.
 */
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Tracing;
using System;
using System.Collections.Generic;

namespace Drarorel.Multiplayer.Tracing.Services
{
    public interface ITraceService : IDisposable, IPoolable, IService
    {
        void Send(long userID, List<TraceEvent> events,
            CompletionHandler<NullObject> completitionHandler);
    }
}
