namespace Drarorel.Caching
{
    using Drarorel.Collections;

    /// <summary>
    /// A value kept in a cache, with the metadata stored beside it.
    /// </summary>
    public interface ICacheEntry
    {
        CustomTable Metadata { get; }
    }

    /// <summary>Cache of raw bytes, over an IBinaryCacheStorage.</summary>
    public interface IBinaryCache : ICache<BinaryCacheItem> { }

    public interface IBinaryCacheStorage : ICacheStorage<BinaryCacheItem> { }

    /// <summary>Cache of loaded engine objects, over an IUnityObjectCacheStorage.</summary>
    public interface IUnityObjectCache : ICache<UnityObjectCacheItem> { }

    public interface IUnityObjectCacheStorage : ICacheStorage<UnityObjectCacheItem> { }
}
