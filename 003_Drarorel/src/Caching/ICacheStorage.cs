namespace Drarorel.Caching
{
    using Drarorel.Runtime;
    using System;

    /// <summary>
    /// Abstract interface for caching storages.
    /// </summary>
    /// <typeparam name="TCacheEntry"> AssetCacheItem type</typeparam>
    public interface ICacheStorage<TCacheEntry>
    {
        /// <summary>
        /// Determines whether requested valueInfo is currently stored in the cache.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified key has in cache; otherwise, <c>false</c>.
        /// </returns>
        bool Has(String key);

        /// <summary>
        /// Retrieves the specified item from cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        RuntimeCompletion<TCacheEntry, CacheOperationErrorType> Get(String key);

        /// <summary>
        /// Puts the specified item to the cache, if requested item key already exists then it is overwritten.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The asset.</param>
        RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(String key, TCacheEntry data);

        /// <summary>
        /// Removes the specified valueInfo from cache, therefore, unloading it from the memory.
        /// </summary>
        /// <param name="key">The key.</param>
        RuntimeCompletion<VoidResult, CacheOperationErrorType> Remove(String key);

        /// <summary>
        ///  Removes all  key  references from cache, therefore, unloading them from the memory.
        /// </summary>
        RuntimeCompletion<VoidResult, CacheOperationErrorType> Clear();
    }
}
