/*
 * Abstract base for cache storages. It keeps the current size, size limit and expiry settings for
 * subclasses, and leaves Has, Get, Set, Remove and Clear to them. Cache calls these members
 * directly or from worker jobs.
 */
namespace Drarorel.Caching
{
    using Drarorel.Runtime;
    using System;

    public abstract class CacheStorage<TCacheEntry> : ICacheStorage<TCacheEntry>
        where TCacheEntry : ICacheEntry
    {
        protected internal TimeSpan expireTime;
        protected internal long maxCacheSize;
        protected long currentCacheSize;

        /// <summary>
        /// The defaults are a size of zero, a size cap of long.MaxValue (in effect no limit) and an
        /// expiry of TimeSpan.Zero.
        /// </summary>
        protected CacheStorage()
            : this(0, long.MaxValue, TimeSpan.Zero)
        {
        }

        protected CacheStorage(long currentCacheSize, long maxCacheSize, TimeSpan expireTime)
        {
            this.currentCacheSize = currentCacheSize;
            this.maxCacheSize = maxCacheSize;
            this.expireTime = expireTime;
        }

        public abstract bool Has(string key);

        public abstract RuntimeCompletion<TCacheEntry, CacheOperationErrorType> Get(string key);

        public abstract RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(string key, TCacheEntry data);

        public abstract RuntimeCompletion<VoidResult, CacheOperationErrorType> Remove(string key);

        public abstract RuntimeCompletion<VoidResult, CacheOperationErrorType> Clear();
    }
}
