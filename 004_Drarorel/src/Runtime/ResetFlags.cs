/*
 * Int-backed bits naming parts of runtime state to reset, plus composite and alias names.
 */
using System;

namespace Drarorel.Runtime {

    [Flags]
    public enum ResetFlags : int {
        None                = 0x00,
        CloseConnections    = 0x01,
        ResetInvokersQueue  = 0x02,
        ResetGameContext    = 0x04,
        ClearSession        = 0x08,
        Reconnect           = 0x10,
        RESET_USER          = 0x20,
        Memory              = 0x40,
        Manager             = 0x80,
        /// <summary>
        /// 0x0F combines CloseConnections, ResetInvokersQueue, ResetGameContext and ClearSession.
        /// </summary>
        ForceOffline        = 0x0F,
        /// <summary>
        /// 0x07 combines only CloseConnections, ResetInvokersQueue and ResetGameContext; no bit
        /// from 0x08 up is part of it.
        /// </summary>
        All                 = 0x07,
        Connections         = CloseConnections,
        Invokers            = ResetInvokersQueue
    }
}
