/*
 * Contract for a cache keyed by string that has an Initialize step and lists its keys. Values are
 * added with an interval, an expiration mode and an optional removal callback, and lookups either
 * fall back to a default or report success. Remove can also dispose the value, which is the
 * default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.Caching
{
    public interface ICustomCache : ICache, IDisposable
    {
        List<string> Keys { get; }

        void Initialize();

        bool Contains(string key);

        void Add(string key, object value, TimeSpan interval, CacheExpiration expiration, CacheItemRemovedHandler removedHandler = null);

        object GetValue(string key, object defaultValue);

        bool TryGetValue(string key, out object defaultValue);

        new IDictionaryEnumerator GetEnumerator();

        bool Remove(string key, bool dispose = true);
    }
}
