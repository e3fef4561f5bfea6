using System;

namespace Drarorel
{
    /// <summary>
    /// Bit flags that can be combined to choose which parts of the client are reset.
    /// </summary>
    [Flags]
    public enum ResetFlags
    {
        None = 0,
        /// <summary>
        /// Closes all connections
        /// </summary>
        CloseConnections = 1 << 0,
        /// <summary>
        /// Restart the invoker queue and adds a pending request for sharing the pending queue. Cannot be used with QueueInvokers.KEEP_STATUS
        /// </summary>
        ResetInvokersQueue = 1 << 1,
        /// <summary>
        /// Clears the currents tasks queues, the playfields hash tables, starts the timer for Context and if changes the ApplicationStatus sends the event
        /// </summary>
        ResetGameContext = 1 << 2,
        /// <summary>
        /// Clears the session on registered providers
        /// </summary>
        ClearSession = 1 << 3,
        /// <summary>
        /// Makes a login with the current preferences
        /// </summary>
        Reconnect = 1 << 4,
        /// <summary>
        /// Like All, but also clears the session.
        /// </summary>
        ForceOffline = CloseConnections | ResetInvokersQueue | ResetGameContext | ClearSession,
        /// <summary>
        /// Leaves out ClearSession and Reconnect, so the session survives a full reset.
        /// </summary>
        All = CloseConnections | ResetInvokersQueue | ResetGameContext
    }
}
