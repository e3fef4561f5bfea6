/*
 * Loads assets either from asset bundles listed in a remote manifest or from Unity's Resources
 * folder. OnInit builds a CDN root from the settings URL, client version and platform id, then
 * downloads and indexes manifest.json. If there is no root or the manifest fails to load, the
 * index stays null and every load falls back to Resources. LoadResource uses a bundle only when
 * the manifest lists the file. It then resolves the bundle's dependency chain and fetches each
 * missing bundle from the cache or the web. It builds each AssetBundle on the main thread, keeps
 * it in assetBundlesCache, and finally loads the asset from the target bundle.
 */
using System;
using Drarorel.ClientSDK.Core;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Providers;
using Drarorel.Caching;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.ResourceSystem;
using Drarorel.Utilities;
using Drarorel.Diagnostics;
using Drarorel.Principal;
using Drarorel.SDK.Runtime;

namespace Drarorel.SDK.Providers.ResourceSystem
{
    [Provider(true, "ResourceSystem", "ResourceProvider", null, default(ProviderForceInitializationType))]
    [ProviderRegistration(new Type[] { typeof(ResourceProviderBase), typeof(WebCacheResourceProviderEx) }, new Type[] { typeof(IResourcesProvider) })]
    public class RemoteResourceProviderEx : WebCacheResourceProviderEx
    {
        // Index over a parsed manifest: resource path to owning bundle, and bundle id to bundle,
        // the latter used to resolve dependencies.
        private class AssetBundlesInfo
        {
            internal ResourceBundleManifest manifest;
            internal SyncTable<string, ResourceBundleInfo> resourceToAssetBundle;
            internal SyncTable<int, ResourceBundleInfo> idToBundleInfo;

            public AssetBundlesInfo()
            {
                this.resourceToAssetBundle = new SyncTable<string, ResourceBundleInfo>();
                this.idToBundleInfo = new SyncTable<int, ResourceBundleInfo>();
            }

            public bool Contains(string filename)
            {
                return this.resourceToAssetBundle.ContainsKey(filename);
            }

            /// <summary>
            /// Looks up the owning bundle by exact path, then scans that bundle's resources for the
            /// first entry whose Path matches through IsEquals. The bundle can be returned with
            /// resInfo still null, so callers require both to be non-null.
            /// </summary>
            public ResourceBundleInfo FindInfo(string filename, out ResourceInfo resInfo)
            {
                var bundleInfo = this.resourceToAssetBundle[filename];
                resInfo = null;
                if (bundleInfo != null && bundleInfo.Resources.IsNotNullOrEmpty())
                {
                    for (int i = 0; i < bundleInfo.Resources.Count; i++ )
                    {
                        if (bundleInfo.Resources[i].Path.IsEquals(filename, true))
                        {
                            resInfo = bundleInfo.Resources[i];
                            // Setting i to Count ends the loop, so the first match is kept.
                            i = bundleInfo.Resources.Count;
                        }
                    }
                }
                return bundleInfo;
            }

            /// <summary>
            /// Fills both tables from the manifest; lookups depend on it having run.
            /// </summary>
            public void LoadManifest(ResourceBundleManifest assetBundleManifest)
            {
                this.manifest = assetBundleManifest;
                foreach (var info in this.manifest.Bundles)
                {
                    this.idToBundleInfo[info.ID] = info;
                    foreach (var res in info.Resources)
                    {
                        this.resourceToAssetBundle[res.Path] = info;
                    }
                }
            }

            /// <summary>
            /// Joins the per-file lists and drops repeats, keeping the first position of each, so
            /// every dependency still comes before the bundles that need it.
            /// </summary>
            internal List<ResourceBundleInfo> GetCompleteLoadingList(List<string> filenames)
            {
                List<ResourceBundleInfo> result = new List<ResourceBundleInfo>();
                foreach (string filename in filenames)
                {
                    var bundles = this.GetLoadingListForBundle(this.resourceToAssetBundle[filename]);
                    foreach (var bundle in bundles)
                    {
                        if (!result.Contains(bundle))
                        {
                            result.Add(bundle);
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Recurses depth-first, adding dependencies before their dependents and the bundle
            /// itself last, with repeats left in. If A depends on B and B depends on C, B yields C,
            /// C, B and A yields C, C, B, B, A, which the caller reduces to C, B, A.
            /// </summary>
            private List<ResourceBundleInfo> GetLoadingListForBundle(ResourceBundleInfo bundleInfo)
            {
                List<ResourceBundleInfo> result = new List<ResourceBundleInfo>();
                foreach (var resInfo in bundleInfo.Resources)
                {
                    foreach (var dependencyRef in resInfo.Dependencies)
                    {
                        ResourceBundleInfo foundBundleInfo = this.idToBundleInfo[dependencyRef.BundleId];
                        if (foundBundleInfo == null)
                        {
                            // A dependency id missing from the manifest is only logged; the
                            // remaining bundles are still listed.
                            Logger.WriteError("RemoteResourceProvider.GetCompleteLoadingList", "Missing resource dependency '" + dependencyRef.Path + "'!");
                        }
                        else
                        {
                            foreach (var dep in this.GetLoadingListForBundle(foundBundleInfo))
                            {
                                result.Add(dep);
                            }
                            result.Add(foundBundleInfo);
                        }
                    }
                }
                result.Add(bundleInfo);
                return result;
            }
        }

        private const string MANIFEST_FILENAME = "manifest.json";
        // Null when there is no CDN root or the manifest could not be loaded; that sends every
        // request to Resources.
        private AssetBundlesInfo ab;
        // Bundles already built, keyed by manifest entry; created in OnInit only when a CDN root
        // is set.
        protected SyncTable<ResourceBundleInfo, AssetBundle> assetBundlesCache;
        // After OnInit this is the settings URL joined with the client version and platform id,
        // and bundle URIs are built from it.
        protected string cdnRoot;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RemoteResourceProviderEx()
            : base()
        {}

        public override Drarorel.Runtime.RuntimeCompletion<T, ResourceProviderErrorTypes> LoadResource<T>(string filename, ResourceLoadCacheType cacheType)
        {
            if (StringUtil.IsNullOrEmpty(filename))
            {
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.Unknown, "filename parameter is null!");
            }

            RuntimeCompletion<T, ResourceProviderErrorTypes> result = null;
            ResourceInfo resInfo = null;
            // Without a manifest index both infos stay null, so the Resources path is taken.
            ResourceBundleInfo bundleInfo = (this.ab == null ? null : this.ab.FindInfo(filename, out resInfo));
            try
            {
                if (bundleInfo != null && resInfo != null)
                {
                    result = this.LoadAssetFromBundle<T>(filename, bundleInfo, resInfo, cacheType);
                }
                else
                {
                    result = this.LoadAssetFromResources<T>(filename, cacheType);
                }
            }
            catch (Exception exc)
            {
                // Exceptions from either path come back as an Unknown completion instead of being
                // thrown to the caller.
                result = new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.Unknown, exc, "Error loading asset.");
            }
            return result;
        }

        // The finally block makes base.OnInit run even if loading or parsing the manifest throws.
        protected override void OnInit()
        {
            try
            {
                this.cdnRoot = this.settings.CdnRootUrl;
                if (this.cdnRoot.IsNotNullOrEmpty())
                {
                    this.cdnRoot = FileUtil.CombinePath(FileUtil.CombinePath(this.cdnRoot, Singleton<ClientVersionInfo>.Instance.Version), GameEnvironment.GetCurrentDrarorelPlatformId());
                    var ab = this.LoadManifest();
                    // The bundle cache is assigned before ab, so code that sees a non-null ab can
                    // always use the cache.
                    this.assetBundlesCache = new SyncTable<ResourceBundleInfo, AssetBundle>();
                    this.ab = ab;
                }
            }
            finally
            {
                base.OnInit();
            }
        }

        // Adds bundle data only when the base found nothing cached. FoundInCache becomes
        // UnityObject when the bundle is already built and None when it still needs loading.
        protected internal override void FillResourceDetails(ref Drarorel.SDK.Providers.ResourceSystem.ResourceDetails result)
        {
            base.FillResourceDetails(ref result);
            if (ab != null && result.FoundInCache == ResourcesCacheType.None)
            {
                ResourceInfo resInfo;
                ResourceBundleInfo bundleInfo = this.ab.FindInfo(result.Filename, out resInfo);
                if (bundleInfo != null && resInfo != null)
                {
                    result.ResourceBundleInfo = bundleInfo;
                    result.ResourceInfo = resInfo;
                    result.FoundInCache = this.assetBundlesCache.ContainsKey(bundleInfo) ? ResourcesCacheType.UnityObject : ResourcesCacheType.None;
                }
            }
        }

        // Only an OK response with a body is used. Any other status, an empty body or a caught
        // exception gives null, which leaves bundle loading off. Parse errors are not caught here.
        private AssetBundlesInfo LoadManifest()
        {
            string uri = FileUtil.CombinePath(this.cdnRoot, MANIFEST_FILENAME);
            string manifestString = null;
            try
            {
                using (var message = CommunicationUtil.Invoke(uri, new HeaderTable(), null))
                {
                    switch (message.Code)
                    {
                        case HttpStatusCode.OK:
                            if (message.HasBytes)
                            {
                                manifestString = message.Stream.ToString(EncodingMode.UTF8);
                            }
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.WriteError(exc, "RemoteResourceProviderEx.LoadManifest", "Error loading manifes file from path: " + uri);
            }
            if (manifestString.IsNullOrEmpty())
            {
                return null;
            }
            var manifest = ResourceBundleManifest.Parse(manifestString);
            var result = new AssetBundlesInfo();
            result.LoadManifest(manifest);
            return result;
        }

        private RuntimeCompletion<T, ResourceProviderErrorTypes> LoadAssetFromBundle<T>(string filename, ResourceBundleInfo bundleInfo, ResourceInfo resInfo, ResourceLoadCacheType cacheType) where T : class
        {
            // Dependencies come first in the list, so they are built before the bundle that needs
            // them.
            List<ResourceBundleInfo> bundlesList = this.ab.GetCompleteLoadingList(new List<string>() { filename });// load all dependencies first
            foreach (var info in bundlesList)
            {
                if (!this.assetBundlesCache.ContainsKey(info))
                {
                    try
                    {
                        BinaryCacheItem item = null;
                        string uri = info.GetUri(cdnRoot);
                        // On a cache miss the bundle bytes are fetched from the web, with None
                        // passed as the caching mode.
                        if (!this.cache.TryGet(uri, ResourcesCacheType.UnityObject, cacheType, out item))
                        {
                            this.LoadDataFromWeb(uri, new HeaderTable(), ResourcesCacheType.UnityObject, ResourceLoadCacheType.None, ref item);
                        }
                        if (item != null && item.Bytes.IsNotNullOrEmpty())
                        {
                            AssetBundle bundle = null;
                            // AssetBundle creation goes through the main-thread dispatcher; the
                            // result comes back through the captured variable.
                            Core.ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
                            {
                                bundle = AssetBundle.LoadFromMemory(item.Bytes);
                            });
                            // A bundle that fails to build is not stored, so the next call tries
                            // it again; if it is the target, the lookup below gives NotFound.
                            if (bundle != null)
                            {
                                this.assetBundlesCache.Add(info, bundle);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // The first exception ends the call, so bundles later in the list are not
                        // loaded.
                        return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.Unknown, exc, "Requested resource could not be delivered. Error creating UnityEngine.AssetBundle instance for item '" + info.Name + "' with path " + info.Path);
                    }
                }
            }
            // Null when the target bundle could not be loaded, which gives the not-found result
            // below.
            AssetBundle assetBundle = this.assetBundlesCache[bundleInfo];
            T result = null;
            Core.ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
            {
                // Loads by the path inside the bundle, not by the requested filename.
                result = (assetBundle == null ? null : assetBundle.LoadAsset(resInfo.PathInBundle, typeof(T)) as T);
            });
            if (result == null)
            {
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.NotFound, "Requested resource could not be delivered. Resource found in assetBundle manifest: " + (bundleInfo != null) + ". UnityEngine.AssetBundle instance present: " + (assetBundle != null));
            }
            return new RuntimeCompletion<T, ResourceProviderErrorTypes>(result);
        }

        private RuntimeCompletion<T, ResourceProviderErrorTypes> LoadAssetFromResources<T>(string filename, ResourceLoadCacheType cacheType) where T : class
        {
            T result = null;
            UnityObjectCacheItem cacheItem;
            // The cache hashes the raw filename. A cached object of another type casts to null and
            // is loaded again from Resources, and that load replaces the cache entry.
            if (this.cache.TryGet(filename, ResourcesCacheType.None, ResourceLoadCacheType.Memory, out cacheItem))
            {
                result = cacheItem.Data as T;
            }
            if (result == null)
            {
                Core.ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
                {
                    result = Resources.Load(filename, typeof(T)) as T;
                });
                if (result != null)
                {
                    this.cache.Add(filename, (result as UnityEngine.Object), ResourcesCacheType.None, ResourceLoadCacheType.Memory); // warning: only memory is allowed because we are loading from resource folder!
                }
            }
            if (result == null)
            {
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.NotFound, "Requested resource could not be delivered. Resource not found in assetBundle manifest and could not be loaded from Resources");
            }
            return new RuntimeCompletion<T, ResourceProviderErrorTypes>(result);
        }
    }
}
