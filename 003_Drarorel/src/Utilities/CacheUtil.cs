using System;
using System.Collections;
using System.Collections.Generic;

using Drarorel.Caching;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.IO;

namespace Drarorel.Utilities {

    /// <summary>
    /// A thin static front for the shared cache. Every call first checks isEnabled and, when it is
    /// off, returns a neutral value: 0, null, false or the default.
    /// </summary>
    public static class CacheUtil {

        private static readonly ICustomCache cache;
        private static readonly bool isEnabled;

        static CacheUtil() {
            cache = null;
            isEnabled = false;
        }

        #region Properties
        /// <summary>
        /// Gets the number of items stored in a cache.
        /// </summary>
        public static int Count {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (isEnabled == false) ? 0 : cache.Count; }
        }
        /// <summary>
        /// Gets a List of the keys used in the cache.
        /// </summary>
        public static List<string> Keys {
            // Callers must handle null when the cache is off.
            get { return (isEnabled == false) ? null : cache.Keys; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the specified item to the Cache object with dependencies, if any,
        /// and expiration policies, if any, set to their default values.
        /// </summary>
        public static void Add(string key, object value) {

            if (isEnabled == false)
                return;
            cache.Add(key, value, TimeSpan.Zero, CacheExpiration.None, null);
        }
        /// <summary>
        /// Adds the specified item to the cache object without expiration.
        /// </summary>
        public static void Add(string key, object value, params string[] dependencyKeys) {

            if (isEnabled == false)
                return;
            cache.Add(key, value, TimeSpan.Zero, CacheExpiration.None, null);
        }
        /// <summary>
        /// Adds a cache item into the Cache object with expiration policies,
        /// and a delegate you can use to notify your application
        /// when the inserted item is removed from the Cache.
        /// </summary>
        public static void Add(string key, object value, TimeSpan expiration, CacheExpiration type = CacheExpiration.Sliding, CacheItemRemovedHandler removedHandler = null) {

            if (isEnabled == false)
                return;
            cache.Add(key, value, expiration, type, removedHandler);
        }

        /// <summary>
        /// Determines whether a specific key is in the cache.
        /// </summary>
        public static bool Contains(string key) {
            return (isEnabled && cache.Contains(key));
        }

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="DictionaryEntry"/>.
        /// </summary>
        public static IDictionaryEnumerator GetEnumerator() {
            return (isEnabled == false) ? null : cache.GetEnumerator();
        }

        /// <summary>
        /// Retrieves the specified item from the Cache object.
        /// </summary>
        public static object GetValue(string key) {
            return (isEnabled)
                ? cache.GetValue(key)
                : null;
        }
        /// <summary>
        /// Retrieves the specified item from the Cache object.
        /// </summary>
        public static T GetValue<T>(string key) {
            // The cast throws if the cached value has a different type.
            return (isEnabled)
                ? (T)cache.GetValue(key, default(T))
                : default(T);
        }

        /// <summary>
        /// Retrieves the specified item from the Cache object.
        /// </summary>
        public static T GetValue<T>(string key, T defaultValue) {
            return (isEnabled)
                ? (T)cache.GetValue(key, defaultValue)
                : defaultValue;
        }

        /// <summary>
        /// Retrieves the specified item from the Cache object.
        /// </summary>
        public static bool TryGetValue<T>(string key, out T value) {

            if (!isEnabled) {
                value = default(T);
                return false;
            }

            object cached;
            if (cache.TryGetValue(key, out cached)) {
                value = (T)cached;
                return true;
            }
            else {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Retrieves the keys that start with the specified prefix.
        /// </summary>
        public static List<string> FindKeyStartWith(string keyPrefix) {

            if (isEnabled == false) {
                return null;
            }

            List<string> keys = new List<string>(10);
            IDictionaryEnumerator enumerator = cache.GetEnumerator();
            while (enumerator.MoveNext()) {
                // Keys that are not strings become null here and are left to StringUtil.StartsWith
                // to handle.
                string _key = enumerator.Key as string;
                if (StringUtil.StartsWith(_key, keyPrefix))
                    keys.Add(_key);
            }

            return keys;
        }
        public static Dictionary<string, object> FindStartWith(string keyPrefix) {

            if (isEnabled == false) {
                return null;
            }

            Dictionary<string, object> dictionary = new Dictionary<string, object>(10);
            IDictionaryEnumerator enumerator = cache.GetEnumerator();
            while (enumerator.MoveNext()) {
                string _key = enumerator.Key as string;
                if (StringUtil.StartsWith(_key, keyPrefix))
                    dictionary.Add(_key, enumerator.Value);
            }

            return dictionary;
        }
        /// <summary>
        /// Removes the specified item from the Cache object.
        /// </summary>
        public static bool Remove(string key) {
            return (isEnabled) ? cache.Remove(key, true) : false;
        }

        /// <summary>
        /// Removes 'key with prefix' from the Cache object.
        /// </summary>
        public static void RemoveStartWith(string keyPrefix) {

            if (isEnabled == false) {
                return;
            }

            // Keys are collected first and removed afterwards, so the cache is not changed while
            // it is being enumerated.
            List<string> removeKeys = new List<string>(10);
            IDictionaryEnumerator enumerator = cache.GetEnumerator();
            while (enumerator.MoveNext()) {
                // Unlike the Find methods, a key that is not a string causes a
                // NullReferenceException here.
                if ((enumerator.Key as string).StartsWith(keyPrefix)) {
                    removeKeys.Add(enumerator.Key as string);
                }
            }

            foreach (string key in removeKeys) {
                Remove(key);
            }
        }

        /// <summary>
        /// Removes all items stored in a cache.
        /// </summary>
        public static void Clear() {

            if (isEnabled == false) {
                return;
            }

            List<string> keys = CacheUtil.Keys;
            foreach (string key in keys) {
                CacheUtil.Remove(key);
            }
        }
        #endregion
    }
}
