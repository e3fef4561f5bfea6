/*
 * A user tied to sessions, adding access time, latency and connection type, with callbacks for
 * session creation, removal and reconnect.
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using System;

namespace Drarorel.Principal
{
    public interface ISessionUser : IUser
    {
        DateTime AccessTime { get; set; }
        int Latency { get; set; }
        ConnectionType Connection { get; set; }

        void OnSessionCreated(string sessionID);
        void OnSessionRemoved(string sessionID);
        void OnReconnect();
    }
}
