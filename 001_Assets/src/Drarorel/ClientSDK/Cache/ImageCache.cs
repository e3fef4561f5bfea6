/*
 * Hands out images by URL through one ImageContainer per URL, created lazily and kept in a
 * dictionary until Remove. A new container reads from the saved-images cache when that cache
 * already holds the URL, otherwise from the web provider. Save encodes a texture as PNG under a
 * generated key that later calls can use like a URL.
 */
using System;
using System.Collections.Generic;
using Drarorel.Caching;
using Drarorel.ClientSDK.Cache.Internal;
using Drarorel.Diagnostics;
using Drarorel.SDK.Caching;
using UnityEngine;

namespace Drarorel.ClientSDK.Cache
{
    public class ImageCache
    {
        private const string TAG = "ImageLoader";

        private readonly TempCacheProvider tempCacheProvider;
        private readonly WebCacheProvider webCacheProvider;
        /// <summary>
        /// One container per URL; Free keeps the entry, while Remove drops it.
        /// </summary>
        private readonly Dictionary<string, ImageContainer> imagesByUrl;

        /// <summary>
        /// Counter for generated Save keys, so the first Save returns "SaveImage1" and the second
        /// "SaveImage2".
        /// </summary>
        private int saveImageCounter;

        public ImageCache(bool cleanSavedImages = true, long maxSavedImagesCacheSize = 50 * 1024 * 1024 /*50 mb*/, TimeSpan savedImagesExpireTime = default(TimeSpan))
        {
            this.imagesByUrl = new Dictionary<string, ImageContainer>();

            // Disk cache named "SavedImages", capped at 50 MB by default; a default TimeSpan is
            // passed on unchanged as the expiry.
            IBinaryCache saveImageCache = new BinaryFileCache("SavedImages", maxSavedImagesCacheSize, savedImagesExpireTime);
            if (cleanSavedImages)
            {
                // By default every earlier saved image is wiped when the cache is built.
                saveImageCache.Clear();
            }

            this.webCacheProvider = new WebCacheProvider();
            this.tempCacheProvider = new TempCacheProvider(saveImageCache);
        }

        public void Get(string url, Action<Texture2D> callback)
        {
            this.GetContainer(url).GetTexture(callback);
        }

        public void GetSquared(string url, Action<Texture2D> callback)
        {
            this.GetContainer(url).GetTextureSquared(callback);
        }

        public void GetSprite(string url, Action<Sprite> callback, bool mipmaps = true, bool squared = false)
        {
            this.GetContainer(url).GetSprite(callback, mipmaps, squared);
        }

        /// <summary>
        /// Creates a container if the URL is unknown, then releases its textures while keeping the
        /// entry.
        /// </summary>
        public void Free(string url)
        {
            this.GetContainer(url).Free();
        }

        /// <summary>
        /// Deletes from the provider, frees textures, then drops the entry, so the next request
        /// builds a new container and chooses its provider again.
        /// </summary>
        public void Remove(string url)
        {
            var container = this.GetContainer(url);
            container.Remove();
            container.Free();
            this.RemoveContainer(url);
        }

        public string Save(Texture2D texture, bool destroyTexture)
        {
            this.saveImageCounter++;
            var url = "SaveImage" + this.saveImageCounter;
            // Forces the temp provider for the new key, because its bytes are not stored yet when
            // the container is created.
            this.GetContainer(url, this.tempCacheProvider);

            var bytes = texture.EncodeToPNG();
            this.tempCacheProvider.Save(url, bytes);

            if (destroyTexture)
            {
                // Destroyed only after encoding, since the PNG bytes no longer depend on it.
                UnityEngine.Object.Destroy(texture);
            }

            return url;
        }

        /// <summary>
        /// An existing entry wins, even when a provider is passed in.
        /// </summary>
        private ImageContainer GetContainer(string url, ICacheProvider provider = null)
        {
            ImageContainer container;
            if (this.imagesByUrl.TryGetValue(url, out container))
            {
                return container;
            }

            if (provider == null)
            {
                if (this.tempCacheProvider.IsCached(url))
                {
                    provider = this.tempCacheProvider;
                }
                else
                {
                    provider = this.webCacheProvider;
                }
            }
            container = new ImageContainer(url, provider);
            this.imagesByUrl[url] = container;
            return container;
        }

        private void RemoveContainer(string url)
        {
            this.imagesByUrl.Remove(url);
        }
    }
}
