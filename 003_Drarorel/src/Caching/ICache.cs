/*
 * Declares two cache contracts. The generic one pairs each get, set, remove and clear with a
 * callback form and a form returning a RuntimeCompletion, which carries a result or a
 * CacheOperationErrorType. The non-generic, disposable one exposes a name, a count, a heap queue,
 * the key list, and lookup, removal and cleaning by key.
 */
using System;
using System.Collections;
using Drarorel.Collections;
using Drarorel.Caching;
using Drarorel.Runtime;

namespace Drarorel.Caching
{
    public interface ICache<TCacheEntry> where TCacheEntry : ICacheEntry
    {
        bool Has(string key);
        void GetAsync(string key, RuntimeCompletionHandler<TCacheEntry, CacheOperationErrorType> onCompleted);
        RuntimeCompletion<TCacheEntry, CacheOperationErrorType> Get(string key);
        void SetAsync(string key, TCacheEntry data, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted);
        RuntimeCompletion<VoidResult, CacheOperationErrorType> Set(string key, TCacheEntry data);
        void RemoveAsync(string key, RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted);
        RuntimeCompletion<VoidResult, CacheOperationErrorType> Remove(string key);
        void ClearAsync(RuntimeCompletionHandler<VoidResult, CacheOperationErrorType> onCompleted);
        RuntimeCompletion<VoidResult, CacheOperationErrorType> Clear();
    }

    public interface ICache : IDisposable
    {
        string Name { get; }

        int Count { get; }

        IHeapQueue Queue { get; }

        new string ToString();

        IList GetKeys();

        /// <summary>
        /// Besides the value, the lookup hands back the entry's access time through the out
        /// parameter.
        /// </summary>
        object GetValue(object key, out DateTime accessTime);

        void RemoveValue(object key);

        void Clean();
    }
}
