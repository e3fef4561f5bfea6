namespace Drarorel.Caching
{
    using System;

    /// <summary>
    /// Base class for reference type holders. Such as Texture, AudioClip, Prefabs
    /// are stored  as a their reference.
    /// </summary>
    public abstract class UnityObjectCacheStorage : CacheStorage<UnityObjectCacheItem>, IUnityObjectCacheStorage
    {
        /// <summary>
        /// Same defaults as BinaryCacheStorage: zero size, long.MaxValue limit, zero expiry.
        /// </summary>
        protected UnityObjectCacheStorage()
            : this(0, long.MaxValue, TimeSpan.Zero)
        {
        }

        /// <summary>
        /// Passed straight to CacheStorage without validation.
        /// </summary>
        protected UnityObjectCacheStorage(long currentCacheSize, long maxCacheSize, TimeSpan expireTime)
            : base(currentCacheSize, maxCacheSize, expireTime)
        {
        }
    }
}
