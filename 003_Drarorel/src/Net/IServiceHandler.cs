/*
 * Extends the request handler with service-call data: content format, parsed request and
 * parameters, response, error, session and a settable version.
 */
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Runtime.Services;

namespace Drarorel.Net
{
    public interface IServiceHandler : Handlers.IHandler
    {
        ContentFormat Format { get; }
        bool HasRequestMethod { get; }
        CustomTable Parameters { get; }
        ServiceRequest Request { get; }
        ISession Session { get; set; }
        int Version { get; set; }
        ServiceError Error { get; set; }
        ServiceResponse Response { get; }
    }
}
