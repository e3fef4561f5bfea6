using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Runtime.Services;
using Drarorel.Tracing;
using Drarorel.Tracing.Services;

namespace Drarorel.Net.Services
{
    /// <summary>
    /// <para>'self-service' Service 3.5.2, is used for tickets. </para>
    /// <para>Bezant for saving data about individual user operations, through which it is possible to restore the user operations for complex calculations.</para>
    /// </summary>
    public class TraceService : ServiceBase, ITraceService
    {
        /// <summary>
        /// Constructor TraceService.
        /// </summary>
        public TraceService()
        {
        }

        /// <summary>
        /// Obtaining information about the traceable operations of the user.
        /// </summary>
        /// <param name="userID">Searching user ID, -1 - the current user's identifier.</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public TraceDescriptor GetDescriptor(long userID, CompletionHandler<TraceDescriptor> completionHandler)
        {
            // A user ID of -1 stands for the current user; any other value is sent unchanged.
            return Invoke<TraceDescriptor>("Tracing.GetDescriptor", completionHandler, userID);
        }

        /// <summary>
        /// Send trace  information, that bound to credit the money
        /// </summary>
        /// <param name="userID">Sender user ID. Uses default string. </param>
        /// <param name="events">Trace event</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Send(long userID, Collection<TraceEvent> events, CompletionHandler<NullObject> completionHandler)
        {
            // The handler is required here, with no default. The whole events collection goes out
            // in one call.
            Invoke<NullObject>("Tracing.Send", completionHandler, userID, events);
        }
    }
}
