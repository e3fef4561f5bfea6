/*
 * Keeps cached byte items in memory, in a SyncTable keyed by string, and this storage itself
 * checks no size or expiry. The constructor creates the Storage and calls Initialize, which
 * creates the table. Every operation wraps its table call and turns an exception into an
 * OperationFailed completion.
 */
namespace Drarorel.SDK.Caching
{
    using System;

    using Drarorel.Caching;
    using Drarorel.Collections;
    using Drarorel.Runtime;

    public class BinaryMemoryCache : BinaryCache<BinaryMemoryCache.Storage>
    {
        public BinaryMemoryCache()
        {
            this.storage = new Storage();
            // ramCache stays null until Initialize runs, so this call has to come before any cache
            // operation.
            this.storage.Initialize();
        }

        public class Storage : BinaryCacheStorage
        {
            private SyncTable<string, BinaryCacheItem> ramCache;

            public Storage()
            {
            }

            public override bool Has(string key)
            {
                return this.ramCache.ContainsKey(key);
            }

            public override RuntimeCompletion<BinaryCacheItem, CacheOperationErrorType> Get(string key)
            {
                try
                {
                    // Any exception from the lookup becomes OperationFailed carrying that
                    // exception.
                    return new RuntimeCompletion<BinaryCacheItem, CacheOperationErrorType>(this.ramCache[key]);
                }
                catch (Exception ex)
                {
                    return new RuntimeCompletion<BinaryCacheItem, CacheOperationErrorType>(
                        CacheOperationErrorType.OperationFailed, ex);
                }
            }

            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(string key, BinaryCacheItem data)
            {
                try
                {
                    // This storage does no empty-data or size check of its own before storing the
                    // item under the key.
                    this.ramCache[key] = data;
                }
                catch (Exception ex)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                        CacheOperationErrorType.OperationFailed, ex);
                }

                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Remove(string key)
            {
                try
                {
                    this.ramCache.Remove(key);
                }
                catch (Exception ex)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                        CacheOperationErrorType.OperationFailed, ex, "Could not remove cache item!");
                }
                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            public override RuntimeCompletion<VoidResult, CacheOperationErrorType> Clear()
            {
                try
                {
                    // Empties only the table held now; the table object itself is kept.
                    this.ramCache.Clear();
                }
                catch (Exception ex)
                {
                    return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(
                        CacheOperationErrorType.OperationFailed, ex, "Could not clear cache!");
                }
                return new RuntimeCompletion<VoidResult, CacheOperationErrorType>(VoidResult.Instance);
            }

            internal void Initialize()
            {
                // Assigns a new empty table, so calling this again drops every item stored so far.
                this.ramCache = new SyncTable<string, BinaryCacheItem>();
            }
        }
    }
}
