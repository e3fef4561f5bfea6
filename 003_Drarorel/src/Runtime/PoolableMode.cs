/*
 * Bit flags stored in a byte; Poolable (1) and Queued (2) combine to 3.
 */
using System;

namespace Drarorel.Runtime
{
    [Flags]
    public enum PoolableMode : byte
    {
        None = 0,
        Poolable = 1,
        Queued = 2
    }
}
