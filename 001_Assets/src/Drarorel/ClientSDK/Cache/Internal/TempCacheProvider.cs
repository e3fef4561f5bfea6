/*
 * Wraps the saved-images IBinaryCache that ImageCache also holds; IsCached and Remove go straight
 * to that cache, and ImageCache calls IsCached to decide whether a new container uses this
 * provider.
 */
using System;
using Drarorel.Caching;
using UnityEngine;

namespace Drarorel.ClientSDK.Cache.Internal
{
    internal class TempCacheProvider : ICacheProvider
    {
        private readonly IBinaryCache cache;

        public TempCacheProvider(IBinaryCache cache)
        {
            this.cache = cache;
        }

        public void Load(string url, Action<byte[]> onDone)
        {
            onDone(null);
        }

        public void Save(string url, byte[] data)
        {
        }

        public void Remove(string url)
        {
            this.cache.Remove(url);
        }

        public bool IsCached(string url)
        {
            return this.cache.Has(url);
        }

        public void Stop(string url)
        {
        }
    }
}
