namespace Drarorel.Caching
{
    using System;

    /// <summary>
    /// Base class for media like Textures or AudioClips. Such as media types
    /// are stored as byte array.
    /// </summary>
    public abstract class BinaryCacheStorage : CacheStorage<BinaryCacheItem>, IBinaryCacheStorage
    {
        /// <summary>
        /// Defaults: zero current size, no practical size limit and a zero expire time.
        /// </summary>
        protected BinaryCacheStorage()
            : this(0, long.MaxValue, TimeSpan.Zero)
        {
        }

        /// <summary>
        /// Values go to CacheStorage unchanged; this class adds no checks.
        /// </summary>
        protected BinaryCacheStorage(long currentCacheSize, long maxCacheSize, TimeSpan expireTime)
            : base(currentCacheSize, maxCacheSize, expireTime)
        {
        }
    }
}
