/*
 * Extends IUser with connection details and the hooks a session lifecycle calls on creation,
 * reconnect, event preparation, active and passive moves, and disposal.
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using System;

namespace Drarorel.Principal {
    public interface ISessionUser : IUser {
        DateTime AccessTime { get; set; }
        int Latency { get; set; }
        ConnectionType Connection { get; set; }
        string ClientVersion { get; set; }
        int CountOfListeners { get; }
        void OnReconnect();
        void OnSessionCreated(ISession session);
        void OnPrepareEvents(Collection<Event> events);
        void OnSessionMoveToActive(ISession session, Collection<Object> restoreParameters);
        /// <summary>
        /// restoreParameters is passed by ref, so the hook can hand a different collection back to
        /// the caller.
        /// </summary>
        bool OnSessionMoveToPassive(ISession session, bool expired, ref Collection<Object> restoreParameters);
        void OnSessionDispose(ISession session);
    }
}
