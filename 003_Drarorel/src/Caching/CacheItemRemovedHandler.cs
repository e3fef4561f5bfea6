/*
 * Defines the reasons a cache entry is removed and the callback signatures that take key, value
 * and reason; the generic callback also takes a by-reference dispose flag.
 */
using System;

namespace Drarorel.Caching
{
    public enum CacheItemRemovedReason : byte
    {
        /// <summary>
        /// Numbering starts at 1, so a zero reason matches no named member; Expired is 2.
        /// </summary>
        Removed = 1,
        Expired
    }

    public delegate void CacheItemRemovedHandler(string key, object value, CacheItemRemovedReason reason);

    public delegate void CacheItemRemovedHandler<in K, in V>(K key, V value, CacheItemRemovedReason reason, ref bool dispose)
        where K : IComparable<K>;
}
