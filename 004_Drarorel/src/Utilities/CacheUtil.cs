/*
 * Static wrapper over an ICustomCache that routes every call through the isEnabled guard. When the
 * guard is off, reads return null, zero, false or default(T), and writes and removals do nothing.
 * The prefix helpers scan the cache's key list, and FindStartWith reuses FindKeyStartWith to
 * collect keys before looking up each value.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace Drarorel.Utilities
{
    using Collections;
    using Caching;
    using Drarorel.Runtime;

    public static class CacheUtil
    {
        /// <summary>
        /// Both fields are readonly and set to null and false here, so every member takes its
        /// disabled branch and none reaches the cache.
        /// </summary>
        private static readonly ICustomCache cache = null;
        private static readonly Boolean isEnabled = false;

        public static Int32 Count
        {
            [DebuggerStepThrough]
            get { return isEnabled ? cache.Count : 0; }
        }

        public static Collection<String> Keys
        {
            get { return isEnabled ? cache.Keys : null; }
        }

        public static void Add(String key, Object value)
        {
            if (!isEnabled) { return; }

            // Stores with zero lifetime, CacheExpiration.None and no removal handler.
            cache.Add(key, value, TimeSpan.Zero, CacheExpiration.None, null);
        }

        public static void Add(String key, Object value, params String[] dependencyKeys)
        {
            if (!isEnabled) { return; }

            cache.Add(key, value, TimeSpan.Zero, CacheExpiration.None, null);
        }

        /// <summary>
        /// Sliding expiration is used when the caller gives only a duration.
        /// </summary>
        public static void Add(String key, Object value, TimeSpan expiration, CacheExpiration type = CacheExpiration.Sliding, CacheItemRemovedHandler removedHandler = null)
        {
            if (!isEnabled) { return; }

            cache.Add(key, value, expiration, type, removedHandler);
        }

        public static Boolean Contains(String key)
        {
            return isEnabled && cache.Contains(key);
        }

        public static IDictionaryEnumerator GetEnumerator()
        {
            return isEnabled ? cache.GetEnumerator() : null;
        }

        public static Object GetValue(String key)
        {
            return isEnabled ? cache.GetValue(key, null) : null;
        }

        public static T GetValue<T>(String key)
        {
            // A stored value of an incompatible type makes the cast to T throw.
            return isEnabled ? ((T)cache.GetValue(key, default(T))) : default(T);
        }

        public static T GetValue<T>(String key, T defaultValue)
        {
            return isEnabled ? ((T)cache.GetValue(key, defaultValue)) : default(T);
        }

        /// <summary>
        /// Returns false with value set to default(T) both when the guard is off and when the key
        /// is absent.
        /// </summary>
        public static Boolean TryGetValue<T>(String key, out T value)
        {
            Object cached;
            if (isEnabled && cache.TryGetValue(key, out cached))
            {
                value = (T)cached;
                return true;
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// Keys are matched with String.StartsWith. Prefix "user:" over keys "user:1", "user:2" and
        /// "item:1" returns the first two.
        /// </summary>
        public static Collection<String> FindKeyStartWith(String keyPrefix)
        {
            if (!isEnabled) { return null; }

            Collection<String> keys = new Collection<String>();
            foreach (String key in cache.Keys)
            {
                if (key.StartsWith(keyPrefix))
                {
                    keys.Add(key);
                }
            }

            return keys;
        }

        public static Table<String, Object> FindStartWith(String keyPrefix)
        {
            if (!isEnabled) { return null; }

            Table<String, Object> matches = new Table<String, Object>();

            foreach (String key in FindKeyStartWith(keyPrefix))
            {
                Object cached;
                // A key that is gone by the time of TryGetValue is skipped rather than added with
                // a null value.
                if (cache.TryGetValue(key, out cached))
                {
                    matches.Add(key, cached);
                }
            }

            return matches;
        }

        public static Boolean Remove(String key)
        {
            return isEnabled && cache.Remove(key, true);
        }

        /// <summary>
        /// Returns true if at least one key matched; each match goes through Remove.
        /// </summary>
        public static Boolean RemoveStartWith(String keyPrefix)
        {
            if (!isEnabled) { return false; }

            Boolean rs = false;

            foreach (String key in cache.Keys)
            {
                if (key.StartsWith(keyPrefix))
                {
                    Remove(key);
                    rs = true;
                }
            }

            return rs;
        }

        public static void Clear()
        {
            if (!isEnabled) { return; }

            // Removes keys one at a time through Remove rather than through a bulk clear on the
            // cache.
            foreach (String key in cache.Keys)
            {
                Remove(key);
            }
        }
    }
}
