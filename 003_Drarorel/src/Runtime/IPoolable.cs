/*
 * Pool-managed object with a settable PoolableMode, a Capacity, and Reset and Free.
 */
using System;

namespace Drarorel.Runtime
{
    public interface IPoolable : IDisposable
    {
        PoolableMode Mode { get; set; }
        int Capacity { get; }

        void Reset();
        void Free();
    }
}
