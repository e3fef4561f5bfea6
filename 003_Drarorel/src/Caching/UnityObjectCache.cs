/*
 * Cache of Unity object entries, backed by a Unity object storage.
 */
namespace Drarorel.Caching
{
    public abstract class UnityObjectCache<TStorage> : Cache<TStorage, UnityObjectCacheItem>, IUnityObjectCache
        where TStorage : IUnityObjectCacheStorage
    {
    }
}
