namespace Drarorel.Caching
{
    using Drarorel.Runtime;
    using Drarorel.Threading;
    using System;

    /// <summary>
    /// Each synchronous method forwards to storage; each async one queues the same call on the
    /// shared worker section and hands its result to the callback.
    /// </summary>
    public abstract class Cache<TStorage, TCacheEntry> : ICache<TCacheEntry>
        where TStorage : ICacheStorage<TCacheEntry>
        where TCacheEntry : ICacheEntry
    {
        /// <summary>
        /// Every cache type, including Unity object caches, queues on this one section despite the
        /// binary name.
        /// </summary>
        protected const string WORKER_SECTION = "binaryCacheWorker";

        /// <summary>
        /// Must be assigned by a subclass before any call; every operation dereferences it.
        /// </summary>
        protected internal TStorage storage;

        protected Cache()
        {
        }

        /// <summary>
        /// Determines whether requested item is currently stored in the cache.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified key has in cache; otherwise, <c>false</c>.
        /// </returns>
        public bool Has(string key)
        {
            return this.storage.Has(key);
        }

        /// <summary>
        /// Attempts to retrieve the item from cache. Note that this method does not guarantee
        /// that the item will still be there when you actually read from it, because
        /// cache unloads items automatically to free some space in case there is something new
        /// that needs to be cached.
        /// </summary>
        public void GetAsync(string key, RuntimeCompletionHandler<TCacheEntry, CacheOperationErrorType> onCompleted)
        {
            // The existence check runs on the caller's thread, so NotFound is reported
            // synchronously and the callback may run before GetAsync returns.
            if (!Has(key))
            {
                onCompleted(new RuntimeCompletion<TCacheEntry, CacheOperationErrorType>(CacheOperationErrorType.NotFound));
            }
            else
            {
                // The entry can still be removed between this check and the queued read, so the
                // callback may yet receive a failed completion from storage.
                WorkerFactory.Enqueue(WORKER_SECTION, new Action<string, RuntimeCompletionHandler<TCacheEntry, CacheOperationErrorType>>(OnGetAsync), key, onCompleted);
            }
        }

        /// <summary>
        /// Retrieves the specified item from the cache storage.
        /// </summary>
        public RuntimeCompletion<TCacheEntry, CacheOperationErrorType> Get(string key)
        {
            return this.storage.Get(key);
        }

        /// <summary>
        /// Puts the specified asset to the cache. If an asset with the same Id already exists,
        /// it is overwritten.
        /// </summary>
        public virtual void SetAsync(string key, TCacheEntry data, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted)
        {
            // Unlike GetAsync there is no precheck here, so the callback always runs on the
            // worker.
            WorkerFactory.Enqueue(WORKER_SECTION, new Action<string, TCacheEntry, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType>>(OnSetAsync), key, data, onCompleted);
        }

        public virtual RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(string key, TCacheEntry data)
        {
            return this.storage.Set(key, data);
        }

        /// <summary>
        /// Removes the specified item from cache, therefore, unloading it from the memory.
        /// </summary>
        public void RemoveAsync(string key, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted)
        {
            WorkerFactory.Enqueue(WORKER_SECTION, new Action<string, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType>>(OnRemoveAsync), key, onCompleted);
        }

        public RuntimeCompletion<VoidResult, CacheOperationErrorType> Remove(string key)
        {
            return this.storage.Remove(key);
        }

        /// <summary>
        /// Removes all item references from cache, therefore, unloading them from the memory.
        /// </summary>
        public void ClearAsync(RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted)
        {
            WorkerFactory.Enqueue(WORKER_SECTION, new Action<RuntimeCompletionHandler<VoidResult, CacheOperationErrorType>>(OnClearAsync), onCompleted);
        }

        public RuntimeCompletion<VoidResult, CacheOperationErrorType> Clear()
        {
            return this.storage.Clear();
        }

        /// <summary>
        /// Runs on the worker, so onCompleted is invoked off the calling thread.
        /// </summary>
        private void OnGetAsync(string key, RuntimeCompletionHandler<TCacheEntry, CacheOperationErrorType> onCompleted)
        {
            onCompleted(Get(key));
        }

        private void OnSetAsync(string key, TCacheEntry data, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted)
        {
            onCompleted(Set(key, data));
        }

        private void OnRemoveAsync(string key, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted)
        {
            onCompleted(Remove(key));
        }

        private void OnClearAsync(RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted)
        {
            onCompleted(Clear());
        }
    }
}
