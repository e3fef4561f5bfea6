/*
 * Loads resources by file name or by URL and hands each completion back on the main thread, doing
 * the work either on a worker thread or as a coroutine. URL loads first look in a temporary cache
 * of transformed objects. When revalidation is asked for, they send the cached Last-Modified and
 * ETag values as request headers and return the cached object if the server answers 304. Otherwise
 * the downloaded bytes are stored as a binary cache entry, turned into the requested type by
 * ImageHelpers.Transform, and cached under the URL. The cache is created in OnInit, so
 * initialization must finish before any load.
 */
using System;
using System.Collections;
using System.Net;
using Drarorel.Caching;
using Drarorel.Collections;
using Drarorel.ClientSDK.Core;
using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Threading;
using Drarorel.Utilities;
using Drarorel.Multiplayer;
using Drarorel.SDK.Caching;
using Drarorel.SDK.Utilities;

namespace Drarorel.SDK.Providers.ResourceSystem
{
    /// <summary>
    /// Extended WebCache ResourceProvider implementation (with async loadUrlResource method.)
    /// </summary>
    public abstract class WebCacheResourceProviderEx : ResourceProviderBase
    {
        /// <summary>
        /// Keys under which the Last-Modified and ETag response headers are kept in a cached item's
        /// metadata; they are read back to build the revalidation headers.
        /// </summary>
        public const string CACHE_METADATA_KEY_HTTP_ETAG = "etag";
        public const string CACHE_METADATA_KEY_HTTP_LAST_MODIFIED_TIME = "modified";

        /// <summary>
        /// The arguments go through Enqueue rather than being captured. The synchronous load runs
        /// on the WORKER_SECTION worker, and only the callback is marshalled to the main thread.
        /// </summary>
        public override void LoadResourceAsync<T>(string filename, ResourceLoadCacheType cacheType, RuntimeCompletionHandler<T, ResourceProviderErrorTypes> onCompleted)
        {
            WorkerFactory.Enqueue(
                WORKER_SECTION,
                new Action<string, ResourceLoadCacheType, RuntimeCompletionHandler<T, ResourceProviderErrorTypes>>((fn, ct, callback) =>
                                                                         {
                                                                             // Runs on the worker thread, so the caller's thread
                                                                             // is never blocked by the load itself.
                                                                             var completion = LoadResource<T>(fn, ct);
                                                                             ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
                                                                             {
                                                                                 callback(completion);
                                                                             });
                                                                         }),
                                        filename,
                                        cacheType,
                                        onCompleted);
        }

        /// <summary>
        /// settings.LoadUrlUseCoroutine picks the path. Both paths end in the same steps: cache
        /// lookup, optional revalidation, download, transform and caching.
        /// </summary>
        public override void LoadUrlResourceAsync<T>(string url, ResourceLoadCacheType cacheType, bool checkModifiedIfCached, RuntimeCompletionHandler<T, ResourceProviderErrorTypes> onCompleted)
        {
            if (DebugEnabled)
            {
                Logger.WriteDebug(GetTag("LoadUrlResourceAsync." + typeof(T).Name), "Loading url '" + url + "' using cacheType " + cacheType + ". 304 check: " + checkModifiedIfCached);
            }
            //wrap into routine only, because Unity WWW dosnt support other that main thread
            if (settings.LoadUrlUseCoroutine)
            {
                // The coroutine reports through its Action callback, which forwards the completion
                // to onCompleted via Dispatch.
                SingletonMono<CoroutineManager>.Instance.RunCoroutine(LoadUrlResourceCR<T>(url, cacheType, checkModifiedIfCached, completion => onCompleted.Dispatch(completion)));
            }
            else
            {
                // The worker path uses the blocking LoadUrlResource and then hops to the main
                // thread to call the handler.
                WorkerFactory.Enqueue(
                    WORKER_SECTION,
                    new Action<string, ResourceLoadCacheType, bool, RuntimeCompletionHandler<T, ResourceProviderErrorTypes>>((u, ct, cic, callback) =>
                                                                                                                             {
                                                                                                                                 var completion = LoadUrlResource<T>(u, ct, cic);
                                                                                                                                 ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
                                                                                                                                 {
                                                                                                                                     callback(completion);
                                                                                                                                 });
                                                                                                                             }),
                    url,
                    cacheType,
                    checkModifiedIfCached,
                    onCompleted);
            }
        }

        /// <summary>
        /// Coroutine form of LoadUrlResource with the same steps. It waits on the download by
        /// yielding instead of blocking. On each path that reaches an end, callback is called
        /// exactly once, either with an error, a cached object or the transform result.
        /// </summary>
        public IEnumerator LoadUrlResourceCR<T>(string url, ResourceLoadCacheType caching, bool checkModifiedIfCached, Action<RuntimeCompletion<T, ResourceProviderErrorTypes>> callback) where T : class
        {
            //validate
            if (StringUtil.IsNullOrEmpty(url))
            {
                // A null or empty URL ends here, before any cache lookup or network request.
                callback(new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.InvalidArgumentException, "Url parameter is null!"));
                yield break;
            }
            CustomTable metadata = null;
            // item stays null unless the cache lookup succeeds, and the 304 check below relies on
            // that. The lookup is only tried when caching includes CacheBinaryData.
            UnityObjectCacheItem item = null;
            //first try to find object in cache
            if (caching.Contains(ResourceLoadCacheType.CacheBinaryData) &&
                cache.TryGet(url, ResourcesCacheType.Temporary, caching, out item))
            {
                // Without revalidation the cached object is returned as is. If it is not a T, `as
                // T` yields a null result.
                if (!checkModifiedIfCached)
                {
                    //no metadata check for cache is needed.
                    if (DebugEnabled)
                    {
                        Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource found in cache.returning..");
                    }

                    callback(new RuntimeCompletion<T, ResourceProviderErrorTypes>(item.Data as T));
                    yield break;
                }
                // These are the Last-Modified and ETag values saved when the item was cached,
                // reused as conditional request headers.
                metadata = item.Metadata;
            }
            // With no cached item, metadata is null, so both values are read from
            // CustomTable.Empty instead of dereferencing null.
            HeaderTable headers = new HeaderTable
                                  {
                                      { "If-Modified-Since", (metadata ?? CustomTable.Empty).GetString(CACHE_METADATA_KEY_HTTP_LAST_MODIFIED_TIME) },
                                      { "ETag", (metadata ?? CustomTable.Empty).GetString(CACHE_METADATA_KEY_HTTP_ETAG) }
                                  };
            // This is only a starting buffer; the download callback replaces it with the item it
            // filled.
            BinaryCacheItem binaryItem = new BinaryCacheItem();
            if (DebugEnabled)
            {
                Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource " + (metadata == null ? "not" : string.Empty) + " found in cache. Loading data from url...");
            }
            //2. load resource from web
            RuntimeCompletion<T, ResourceProviderErrorTypes> result = null;
            // The callback overwrites these. finished records that the download callback has
            // actually run.
            var code = HttpStatusCode.OK;
            var finished = false;
            // The download is cached with caching None, separate from the caller's flags, which
            // are applied to the transformed object afterwards.
            yield return LoadUrlFromWebCR(url, headers, ResourceLoadCacheType.None, binaryItem, (c, ci) =>
            {
                binaryItem = ci;
                code = c;
                finished = true;
            });

            // Keeps yielding frames until the download callback sets finished, so code and
            // binaryItem are read only after a response has been handled.
            while (finished == false)
            {
                yield return null;
            }

            //check result
            if (code == HttpStatusCode.NotModified && item != null)
            {
                // A 304 returns the cached object only if it is already a T. Otherwise control
                // falls through and transforms whatever binaryItem holds.
                if (item.Data is T)
                {
                    callback(new RuntimeCompletion<T, ResourceProviderErrorTypes>(item.Data as T));
                    yield break;
                }
            }

            //3. transform to type
            if (DebugEnabled)
            {
                Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource data loaded, transforming to requested type...");
            }
            // Converts the downloaded bytes into T. The URL is passed along with the binary item.
            result = ImageHelpers.Transform<T>(url, binaryItem);
            if (DebugEnabled)
            {
                Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource transformed. Result valid: " + result.HasResult);
            }
            //4.save it to the cache
            if (result.HasResult)
            {
                // A new item is created from the transformed result with the freshly received
                // metadata, replacing any cached item.
                item = new UnityObjectCacheItem(result.Result as UnityEngine.Object, binaryItem.Metadata);
                // Stored under the URL in the Temporary cache with the caller's flags, the same
                // key and cache type that TryGet uses above.
                cache.Add(url, item, ResourcesCacheType.Temporary, caching);
            }

            // A result without a value is still passed on, so transform errors reach the caller
            // instead of being dropped.
            callback(result);
        }

        /// <summary>
        /// Blocking form of the URL load; LoadUrlResourceAsync calls it on a worker thread. The
        /// flow matches LoadUrlResourceCR, except that the download is a direct call returning the
        /// status code.
        /// </summary>
        public override RuntimeCompletion<T, ResourceProviderErrorTypes> LoadUrlResource<T>(string url, ResourceLoadCacheType caching, bool checkModifiedIfCached)
        {
            //validate
            if (StringUtil.IsNullOrEmpty(url))
            {
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.InvalidArgumentException, "Url parameter is null!");
            }
            CustomTable metadata = null;
            UnityObjectCacheItem item = null;
            //first try to find object in cache
            if (caching.Contains(ResourceLoadCacheType.CacheBinaryData) &&
                cache.TryGet(url, ResourcesCacheType.Temporary, caching, out item))
            {
                if (!checkModifiedIfCached)
                {
                    //no metadata check for cache is needed.
                    if (DebugEnabled)
                    {
                        Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource found in cache.returning..");
                    }
                    return new RuntimeCompletion<T, ResourceProviderErrorTypes>(item.Data as T);
                }
                metadata = item.Metadata;
            }
            HeaderTable headers = new HeaderTable
                                  {
                                      { "If-Modified-Since", (metadata ?? CustomTable.Empty).GetString(CACHE_METADATA_KEY_HTTP_LAST_MODIFIED_TIME) },
                                      { "ETag", (metadata ?? CustomTable.Empty).GetString(CACHE_METADATA_KEY_HTTP_ETAG) }
                                  };
            BinaryCacheItem binaryItem = new BinaryCacheItem();
            if (DebugEnabled)
            {
                Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource " + (metadata == null ? "not" : string.Empty) + " found in cache. Loading data from url...");
            }
            //2. load resource from web
            RuntimeCompletion<T, ResourceProviderErrorTypes> result = null;
            // Blocks the calling thread until the response has been handled or an exception has
            // been turned into BadRequest.
            var code = LoadUrlFromWeb(url, headers, ResourceLoadCacheType.None, ref binaryItem);
            //check result
            if (code == HttpStatusCode.NotModified && item != null)
            {
                if (item.Data is T)
                {
                    result = new RuntimeCompletion<T, ResourceProviderErrorTypes>(item.Data as T);
                    return result;
                }
            }

            //3. transform to type
            if (DebugEnabled)
            {
                Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource data loaded, transforming to requested type...");
            }
            // Because this method runs on a worker, the transform is handed to the main-thread
            // dispatcher. The delegate assigns result, which the following lines read.
            ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() => result = ImageHelpers.Transform<T>(url, binaryItem));
            if (DebugEnabled)
            {
                Logger.WriteDebug(GetTag("LoadUrlResource." + typeof(T).Name), "Resource transformed. Result valid: " + result.HasResult);
            }
            //4.save it to the cache
            if (result.HasResult)
            {
                // The same rule as the coroutine path applies: the new result replaces any cached
                // item.
                item = new UnityObjectCacheItem(result.Result as UnityEngine.Object, binaryItem.Metadata);
                cache.Add(url, item, ResourcesCacheType.Temporary, caching);
            }
            // The result may carry no value; the caller checks HasResult, as the avatar loader
            // does.
            return result;
        }

        /// <summary>
        /// Adds the debug flag to settings before cache.Init reads them. InitFinished(true) sits in
        /// a finally block, so initialization is reported finished even if creating the cache
        /// throws, while the exception still propagates.
        /// </summary>
        protected override void OnInit()
        {
            settings.Add("debugEnabled", true);
            try
            {
                cache = new ResourcesCache();
                cache.Init(settings);
            }
            finally
            {
                InitFinished(true);
            }
        }

        /// <summary>
        /// Reports a Permanent cache hit only when the base found nothing, the file name is
        /// non-empty, and the permanent cache holds some entry for it.
        /// </summary>
        protected internal override void FillResourceDetails(ref ResourceDetails result)
        {
            base.FillResourceDetails(ref result);
            if (result.FoundInCache == ResourcesCacheType.None && StringUtil.IsNotNullOrEmpty(result.Filename) && cache.Contains(result.Filename, ResourcesCacheType.Permanent) != ResourceLoadCacheType.None)
            {
                result.FoundInCache = ResourcesCacheType.Permanent;
            }
        }

        #region private stuff

        /// <summary>
        /// Fixes the cache type to Temporary for URL downloads.
        /// </summary>
        private HttpStatusCode LoadUrlFromWeb(string url, HeaderTable headers, ResourceLoadCacheType caching, ref BinaryCacheItem data)
        {
            return LoadDataFromWeb(url, headers, ResourcesCacheType.Temporary, caching, ref data);
        }

        /// <summary>
        /// Sends one request with the given headers and returns its status code. On 200 with a
        /// body, it copies the bytes and the Last-Modified and ETag headers into data (creating it
        /// if null) and caches it under the URL. A 304 leaves data untouched, and other codes are
        /// logged. An exception is logged and reported as BadRequest, which callers handle like any
        /// other non-OK code.
        /// </summary>
        protected HttpStatusCode LoadDataFromWeb(string url, HeaderTable headers, ResourcesCacheType cacheType, ResourceLoadCacheType caching, ref BinaryCacheItem data)
        {
            try
            {
                var dt = DateTime.UtcNow;
                // The message is disposed when the block exits, after its code has been read.
                using (Message msg = CommunicationUtil.Invoke(url, headers))
                {
                    switch (msg.Code)
                    {
                        case HttpStatusCode.OK:
                            if (msg.HasBytes)
                            {
                                data = data ?? new BinaryCacheItem();
                                data.Bytes = msg.Stream.ToArray();
                                //save metadata
                                data.Metadata = new CustomTable { { CACHE_METADATA_KEY_HTTP_LAST_MODIFIED_TIME, msg.Headers.GetString("Last-Modified", false) }, { CACHE_METADATA_KEY_HTTP_ETAG, msg.Headers.GetString("ETag", false) } };
                                cache.Add(url, data, cacheType, caching);
                            }
                            break;
                        case HttpStatusCode.NotModified:
                            break;
                        default:
                            Logger.WriteWarning("WebCacheResourceProviderEx.LoadUrlResource", "Invalid httpStatus code!", customEventData: new CustomLogEventData() { S1 = "Url:" + url, S2 = "httpStatus code:" + msg.Code.ToString() });
                            break;
                    }
                    if (DebugEnabled)
                    {
                        Logger.WriteDebug(GetTag("LoadDataFromWeb"), "Data from url '" + url + "' loaded in: " + dt.ToDurationString() + ". HttpStatusCode: " + msg.Code);
                    }
                    return msg.Code;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex, "WebCacheResourceProviderEx.LoadUrlResource");
            }
            // Only reached after an exception, because every completed response returns from
            // inside the using block.
            return HttpStatusCode.BadRequest;
        }

        /// <summary>
        /// Coroutine counterpart of LoadUrlFromWeb, also fixed to the Temporary cache type.
        /// </summary>
        private IEnumerator LoadUrlFromWebCR(string url, HeaderTable headers, ResourceLoadCacheType caching, BinaryCacheItem data, Action<HttpStatusCode, BinaryCacheItem> callback)
        {
            yield return LoadDataFromWebCR(url, headers, ResourcesCacheType.Temporary, caching, data, callback);
        }

        /// <summary>
        /// Coroutine form of LoadDataFromWeb with the same per-code handling, run inside the
        /// response handler. Unlike the blocking form, it has no try/catch and no BadRequest
        /// fallback. The result is delivered only through callback.
        /// </summary>
        protected IEnumerator LoadDataFromWebCR(string url, HeaderTable headers, ResourcesCacheType cacheType, ResourceLoadCacheType caching, BinaryCacheItem data, Action<HttpStatusCode, BinaryCacheItem> callback)
        {
            var dt = DateTime.UtcNow;
            yield return CommunicationUtil.InvokeCR(url,
                                                    headers,
                                                    msg =>
                                                    {
                                                        switch (msg.Code)
                                                        {
                                                            case HttpStatusCode.OK:
                                                                if (msg.HasBytes)
                                                                {
                                                                    // Reassigns the captured parameter, so the item
                                                                    // created here is the one passed to callback.
                                                                    data = data ?? new BinaryCacheItem();
                                                                    data.Bytes = msg.Stream.ToArray();
                                                                    //save metadata
                                                                    data.Metadata = new CustomTable { { CACHE_METADATA_KEY_HTTP_LAST_MODIFIED_TIME, msg.Headers.GetString("Last-Modified", false) }, { CACHE_METADATA_KEY_HTTP_ETAG, msg.Headers.GetString("ETag", false) } };
                                                                    cache.Add(url, data, cacheType, caching);
                                                                }
                                                                break;
                                                            case HttpStatusCode.NotModified:
                                                                break;
                                                            default:
                                                                Logger.WriteWarning("WebCacheResourceProviderEx.LoadUrlResource", "Invalid httpStatus code!", customEventData: new CustomLogEventData() { S1 = "Url:" + url, S2 = "httpStatus code:" + msg.Code.ToString() });
                                                                break;
                                                        }
                                                        if (DebugEnabled)
                                                        {
                                                            Logger.WriteDebug(GetTag("LoadDataFromWeb"), "Data from url '" + url + "' loaded in: " + dt.ToDurationString() + ". HttpStatusCode: " + msg.Code);
                                                        }
                                                        // Callers rely on this call to learn the status code
                                                        // and to get back the filled item, which may be a
                                                        // new instance.
                                                        callback(msg.Code, data);
                                                    });
        }

        #endregion
    }
}
