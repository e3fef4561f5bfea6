/*
 * Keeps cached objects in an in-memory synchronized table that lives only as long as the cache
 * instance. The cache constructor creates its Storage and calls Initialize before anything else
 * can use it. Get, Set, Remove and Clear catch exceptions and return them as Unknown error
 * completions, while Has lets exceptions through.
 */
namespace Drarorel.SDK.Caching
{
    using System;
    using Drarorel.Collections;
    using Drarorel.Caching;
    using Drarorel.Runtime;


    public class UnityObjectMemoryCache : UnityObjectCache<UnityObjectMemoryCache.Storage>
    {
        /// <summary>
        /// Initialize must run here because every Storage member reads ramCache, which stays null
        /// until then.
        /// </summary>
        public UnityObjectMemoryCache()
        {
            this.storage = new Storage();
            this.storage.Initialize();
        }

        public class Storage : UnityObjectCacheStorage
        {
            public Storage()
            {
            }

            /// <summary>
            /// Unlike the other members, this check has no try/catch, so an exception from the
            /// table reaches the caller.
            /// </summary>
            public override bool Has(string key)
            {
                return this.ramCache.ContainsKey(key);
            }

            /// <summary>
            /// An exception from the lookup, for example for a key the table cannot resolve, comes
            /// back as an Unknown error completion instead of being thrown.
            /// </summary>
            public override RuntimeCompletion<UnityObjectCacheItem, CacheOperationErrorType> Get(string key)
            {
                try
                {
                    return new RuntimeCompletion<UnityObjectCacheItem, CacheOperationErrorType>(this.ramCache[key]);
                }
                catch (Exception exception)
                {
                    return new RuntimeCompletion<UnityObjectCacheItem, CacheOperationErrorType>(CacheOperationErrorType.Unknown, exception);
                }
            }

            /// <summary>
            /// Writing through the indexer replaces any item already stored under the same key.
            /// </summary>
            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(string key, UnityObjectCacheItem data)
            {
                try
                {
                    this.ramCache[key] = data;
                }
                catch (Exception exception)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(CacheOperationErrorType.Unknown, exception);
                }

                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            /// <summary>
            /// Failures come back as an Unknown completion carrying a fixed message; success
            /// returns the shared VoidResult instance.
            /// </summary>
            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Remove(string key)
            {
                try
                {
                    this.ramCache.Remove(key);
                }
                catch (Exception exception)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(CacheOperationErrorType.Unknown, exception, "Could not remove cache item!");
                }

                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Clear()
            {
                try
                {
                    this.ramCache.Clear();
                }
                catch (Exception exception)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(CacheOperationErrorType.Unknown, exception, "Could not clear cache!");
                }

                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            /// <summary>
            /// Replaces the table with an empty one, so calling it again drops every cached item.
            /// </summary>
            internal void Initialize()
            {
                this.ramCache = new SyncTable<string, UnityObjectCacheItem>();
            }

            /// <summary>
            /// Holds all cached items; it is null until Initialize runs.
            /// </summary>
            private SyncTable<string, UnityObjectCacheItem> ramCache;
        }
    }
}
