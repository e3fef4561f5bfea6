/*
 * Gives resource providers one cache front over up to three stores: a byte cache in memory, a byte
 * cache on disk and an in-memory cache of Unity objects. Every public method first turns the
 * caller's key into its MD5 hash, so stores only ever see hashed keys. Init must run first,
 * because the fields stay null until then; after Init a null store means that settings disabled
 * it, and every method skips it. Byte reads try memory before disk and copy disk hits into memory.
 * Unity objects are kept only in memory.
 */
using System;
using UnityEngine;
using Drarorel.Caching;
using Drarorel.Collections;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Runtime;
using Drarorel.SDK.Providers.ResourceSystem;

namespace Drarorel.SDK.Caching
{
    internal class ResourcesCache
    {
        /// <summary>
        /// Null before Init or when settings turn memory caching off.
        /// </summary>
        protected BinaryMemoryCache memoryCache;
        /// <summary>
        /// Null before Init or when settings turn file caching off.
        /// </summary>
        protected BinaryFileCache fileCache;
        /// <summary>
        /// Created by Init whatever the settings say, so it is null only before Init runs.
        /// </summary>
        protected UnityObjectMemoryCache unityObjectMemoryCache;


        public ResourcesCache()
        {

        }

        /// <summary>
        /// Builds the stores from settings. The file cache reads its name, maximum size and
        /// expiration interval from settings, with "BinaryCache", the class's size constant and
        /// TimeSpan.Zero as defaults.
        /// </summary>
        public void Init(ResourceProviderSettings settings)
        {
            this.fileCache = settings.FileCacheEnabled ?
                                        new BinaryFileCache(settings.GetString("fileCache.name", "BinaryCache"),
                                                            settings.GetInt64("fileCache.maxSize", BinaryFileCache.CACHE_STORAGE_MAX_CACHE_SIZE),
                                                            settings.GetTimeSpan("fileCache.expirationInterval", TimeSpan.Zero)) :
                                        null;
            this.memoryCache = settings.MemoryCacheEnabled ? new BinaryMemoryCache() : null;
            this.unityObjectMemoryCache = new UnityObjectMemoryCache();
        }

        /// <summary>
        /// Returns flags for every store that holds the key. Either memory store sets Memory, so
        /// the result cannot tell bytes from Unity objects. A key held in the byte memory cache and
        /// on disk gives Memory | File.
        /// </summary>
        public ResourceLoadCacheType Contains(string key, ResourcesCacheType cacheType)
        {
            // to MD5. It's a way to escape the url.
            string realKey = Drarorel.Utilities.CryptoUtil.ComputeMd5(key);
            ResourceLoadCacheType result = ResourceLoadCacheType.None;
            if (this.memoryCache != null && this.memoryCache.Has(realKey))
            {
                result |= ResourceLoadCacheType.Memory;
            }
            if (this.fileCache != null && this.fileCache.Has(realKey))
            {
                result |= ResourceLoadCacheType.File;
            }
            if (this.unityObjectMemoryCache != null && this.unityObjectMemoryCache.Has(realKey))
            {
                result |= ResourceLoadCacheType.Memory;
            }
            return result;
        }

        /// <summary>
        /// Writes only to stores that are both enabled and named in the caching flags. The disk
        /// write goes through SetAsync with a callback that ignores the outcome, so its failures
        /// are never reported here.
        /// </summary>
        public void Add(string key, BinaryCacheItem data, ResourcesCacheType cacheType, ResourceLoadCacheType caching)
        {
            // to MD5. It's a way to escape the url.
            string realKey = Drarorel.Utilities.CryptoUtil.ComputeMd5(key);
            if (this.memoryCache != null && caching.Contains(ResourceLoadCacheType.Memory))
            {
                this.memoryCache.Set(realKey, data);
            }
            if (this.fileCache != null && caching.Contains(ResourceLoadCacheType.File))
            {
                this.fileCache.SetAsync(realKey, data, (args) => { });
            }
        }

        /// <summary>
        /// Reads memory first and disk only on a miss, blocking on each store's Result. A disk hit
        /// is copied into memory only when the flags also include Memory, so a later read with the
        /// same flags is served from memory.
        /// </summary>
        private BinaryCacheItem Get(string key, ResourcesCacheType cacheType, ResourceLoadCacheType caching)
        {
            // to MD5. It's a way to escape the url.
            string realKey = Drarorel.Utilities.CryptoUtil.ComputeMd5(key);
            BinaryCacheItem result = null;
            if (this.memoryCache != null && caching.Contains(ResourceLoadCacheType.Memory))
            {
                result = this.memoryCache.Get(realKey).Result;
            }
            if (result == null)
            {
                if (this.fileCache != null && caching.Contains(ResourceLoadCacheType.File))
                {
                    result = this.fileCache.Get(realKey).Result;
                    if (result != null && this.memoryCache != null && caching.Contains(ResourceLoadCacheType.Memory))
                    {
                        // Stores a new item built from the bytes rather than the item returned
                        // from disk.
                        this.memoryCache.Set(realKey, new BinaryCacheItem(result.Bytes));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true for any item found, even one whose Bytes are empty; callers check the bytes
        /// themselves.
        /// </summary>
        public bool TryGet(string key, ResourcesCacheType cacheType, ResourceLoadCacheType caching, out BinaryCacheItem item)
        {
            item = this.Get(key, cacheType, caching);
            return item != null;
        }

        /// <summary>
        /// Wraps the object in a new cache item. Only the Memory flag counts here; a File flag is
        /// ignored because Unity objects never go to disk.
        /// </summary>
        public void Add(string key, UnityEngine.Object data, ResourcesCacheType cacheType, ResourceLoadCacheType caching)
        {
            // to MD5. It's a way to escape the url.
            string realKey = Drarorel.Utilities.CryptoUtil.ComputeMd5(key);

            if (this.unityObjectMemoryCache != null && caching.Contains(ResourceLoadCacheType.Memory))
            {
                this.unityObjectMemoryCache.Set(realKey, new UnityObjectCacheItem(data));
            }
        }

        public void Add(string key, UnityObjectCacheItem data, ResourcesCacheType cacheType, ResourceLoadCacheType caching)
        {
            // to MD5. It's a way to escape the url.
            string realKey = Drarorel.Utilities.CryptoUtil.ComputeMd5(key);

            if (this.unityObjectMemoryCache != null && caching.Contains(ResourceLoadCacheType.Memory))
            {
                this.unityObjectMemoryCache.Set(realKey, data);
            }
        }

        /// <summary>
        /// Only the Unity object store is searched, and only when the flags include Memory.
        /// </summary>
        private UnityObjectCacheItem GetUnityObject(string key, ResourcesCacheType cacheType, ResourceLoadCacheType caching)
        {
            // to MD5. It's a way to escape the url.
            string realKey = Drarorel.Utilities.CryptoUtil.ComputeMd5(key);

            UnityObjectCacheItem result = null;
            if (this.unityObjectMemoryCache != null && caching.Contains(ResourceLoadCacheType.Memory))
            {
                result = this.unityObjectMemoryCache.Get(realKey).Result;
            }
            return result;
        }
        public bool TryGet(string key, ResourcesCacheType cacheType, ResourceLoadCacheType caching, out UnityObjectCacheItem item)
        {
            item = this.GetUnityObject(key, cacheType, caching);
            // A stored item whose Data is null counts as a miss.
            return item != null && item.Data != null;
        }
    }
}
