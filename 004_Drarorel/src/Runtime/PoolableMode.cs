/*
 * Byte flags for IPoolable.Mode; Poolable and Queued can combine to 0x03.
 */
using System;

namespace Drarorel.Runtime {

    [Flags]
    public enum PoolableMode : byte {
        None        = 0x00,
        Poolable    = 0x01,
        Queued      = 0x02
    }
}
