using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Serialization;
using System;
using System.Collections.Generic;

namespace Drarorel.Principal
{
    /// <summary>
    /// Server-side session state that is serializable, so it can be persisted and restored.
    /// </summary>
    public interface ISession : ISerializable
    {
        string SessionID { get; }
        DateTime CreateTime { get; }
        DateTime AccessTime { get; }
        DateTime ExpireTime { get; }
        /// <summary>
        /// Lifetime is the span the session lives; ExpireTime moves forward through SetExpiration.
        /// </summary>
        TimeSpan Lifetime { get; }
        /// <summary>
        /// Unique identifier of the User
        /// </summary>
        long UserID { get; }

        /// <summary>
        /// Referenced user (null if not authenticate, anonymous or session restored from file)
        /// </summary>
        ISessionUser User { get; }

        /// <summary>
        /// Current session version (next validate request version matches the session version or fail)
        /// </summary>
        int Version { get; set; }

        /// <summary>
        /// Unique identifier needed in order to establish Commet request.
        /// ("" for no Commet request associated to this session)
        /// </summary>
        string CometID { get; set; }
        /// <summary>
        /// Comet registration state and its own expiry, separate from the session ExpireTime.
        /// </summary>
        bool CometRegistered { get; }
        DateTime CometExpireTime { get; }
        /// <summary>
        /// Associated wrapped communication context
        /// </summary>
        IConnectionContext Connection { get; set; }

        /// <summary>
        /// SendEventID and SentEventID track event delivery; ConnectionPong reports the last event
        /// ID the client read.
        /// </summary>
        int SendEventID { get; }
        int SentEventID { get; }

        /// <summary>
        /// Session typed container
        /// </summary>
        object Container { get; set; }

        /// <summary>
        /// Request rate, counted through CounterRequest.
        /// </summary>
        float RequestsPerMinute { get; }
        int CountOfListeners { get; }

        string ClientVersion { get; set; }

        /// <summary>
        /// Rebinds the session to a new connection and version; resetEvents and resetUser choose
        /// which state to clear.
        /// </summary>
        void Reconnect(IConnectionContext connectionContext, int version, bool resetEvents, bool resetUser);
        /// <summary>
        /// systemRequest marks a request not made by the user; slidingSeconds 0 is the default
        /// sliding value.
        /// </summary>
        bool SetExpiration(bool systemRequest = false, int slidingSeconds = 0);
        void CounterRequest();

        int GetEventCount();
        List<Event> GetEvents();

        void ConnectionPong(int latency, int readEventID);
        /// <summary>
        /// expired tells whether the close follows session expiry rather than a normal disconnect.
        /// </summary>
        void ConnectionClose(IConnectionContext c, bool expired);

        void AddParameter(string name, object value);
        /// <summary>
        /// Typed lookup of a value stored with AddParameter under the same name.
        /// </summary>
        TValue GetParameter<TValue>(string name);
        List<string> GetParameterKeys();

        CustomTable ToTable();
    }
}
