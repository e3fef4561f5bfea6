using System;
using System.Collections;
using Drarorel.Collections;

namespace Drarorel.Caching
{
    /// <summary>
    /// Common contract for named caches whose entries are scheduled through a heap queue.
    /// </summary>
    public interface ICache : IDisposable
    {
        string Name { get; }

        int Count { get; }

        IHeapQueue Queue { get; }

        new string ToString();

        IList GetKeys();

        /// <summary>
        /// Also returns when the entry was last accessed.
        /// </summary>
        object GetValue(object key, out DateTime accessTime);

        void RemoveValue(object key);

        void Clean();
    }
}
