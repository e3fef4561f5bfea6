/*
 * Contract for a user session: session and user identity, access time, stage, the current
 * connection and a settable version, plus events read through GetEvents; it is also ISerializable.
 */
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Serialization;
using System;

namespace Drarorel.Principal {
    public interface ISession : ISerializable {
        string SessionID { get; }
        DateTime AccessTime { get; }
        long UserID { get; }
        ISessionUser User { get; }
        Int16 StageID { get; }
        IConnectionContext Connection { get; }
        Object Container { get; set; }
        SessionReleasedMode ReleasedMode { get; set; }
        int Version { get; set; }
        /// <summary>
        /// The defaults of -1 and false let a caller pass only the new connection context.
        /// </summary>
        void Reconnect(IConnectionContext connectionContext, int version = -1, bool resetEvents = false, bool resetUser = false);
        bool SetExpiration(bool systemRequest = false, int slidingSeconds = 0);
        void CounterRequest();
        void ConnectionPong(int latency, int readEventID);
        void ConnectionClose(IConnectionContext c, bool expired);
        Collection<Event> GetEvents();
    }
}
