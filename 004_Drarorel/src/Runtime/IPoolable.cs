/*
 * Disposable object whose Mode and Capacity describe pooling, with Reset and Free operations.
 */
using System;

namespace Drarorel.Runtime {

    public interface IPoolable : IDisposable {
        PoolableMode Mode { get; set; }
        int Capacity { get; }

        void Reset();
        void Free();
    }
}
