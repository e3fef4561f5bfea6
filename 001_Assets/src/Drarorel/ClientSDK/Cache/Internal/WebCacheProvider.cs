/*
 * Provider that ImageCache falls back to for any URL not held in the saved-images cache. IsCached
 * always returns false, and Remove and Stop do nothing.
 */
using System;
using Drarorel.ClientSDK.Core;
using Drarorel.SDK.Utilities;
using UnityEngine;

namespace Drarorel.ClientSDK.Cache.Internal
{
    internal class WebCacheProvider : ICacheProvider
    {
        public WebCacheProvider()
        {
        }

        public void Load(string url, Action<byte[]> onDone)
        {
            Helpers.Dispatch<byte[]>(onDone, null);
        }

        public void Remove(string url)
        {
        }

        public bool IsCached(string url)
        {
            return false;
        }

        public void Stop(string url)
        {

        }
    }
}
