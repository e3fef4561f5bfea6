/*
 * Base for resource providers: it holds the shared cache and declares the sync and async loaders
 * for filenames and URLs. GetDetails creates a ResourceDetails for a filename and passes it
 * through the virtual FillResourceDetails. The base version of that method leaves it unchanged.
 * Overrides extend it, and the remote provider's override calls the base first and then adds
 * bundle data.
 */
using UnityEngine;

using Drarorel.Multiplayer.Providers.ResourceSystem;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Providers;
using Drarorel.Utilities;
using Drarorel.Runtime;
using Drarorel.SDK.Caching;

namespace Drarorel.SDK.Providers.ResourceSystem
{
    public abstract class ResourceProviderBase : ProviderBase<ResourceProviderSettings>, IResourcesProvider
    {
        protected const string WORKER_SECTION = "resourceProviderWorker";
        /// <summary>
        /// Used by subclasses for byte and Unity object caching; this class does not assign it.
        /// </summary>
        internal ResourcesCache cache;

        protected ResourceProviderBase()
            : base()
        {}

        /// <summary>
        /// Passing by ref lets an override replace the object, and the returned value reflects any
        /// replacement.
        /// </summary>
        public IResourceDetails GetDetails(string filename)
        {
            ResourceDetails result = new ResourceDetails(filename);
            this.FillResourceDetails(ref result);
            return result;
        }

        protected internal virtual void FillResourceDetails(ref ResourceDetails result)
        { }

        /// <summary>
        /// Asynchronous form of LoadResource, reporting through the completion handler.
        /// </summary>
        public abstract void LoadResourceAsync<T>(string filename, Drarorel.Multiplayer.Providers.Models.ResourceLoadCacheType cacheType, Drarorel.Runtime.RuntimeCompletionHandler<T, Drarorel.Multiplayer.Providers.Models.ResourceProviderErrorTypes> onCompleted) where T : class;
        public abstract Drarorel.Runtime.RuntimeCompletion<T, Drarorel.Multiplayer.Providers.Models.ResourceProviderErrorTypes> LoadResource<T>(string filename, Drarorel.Multiplayer.Providers.Models.ResourceLoadCacheType cacheType) where T : class;

        /// <summary>
        /// URL loaders; checkModifiedIfCached is passed through to the implementing provider.
        /// </summary>
        public abstract void LoadUrlResourceAsync<T>(string url, Drarorel.Multiplayer.Providers.Models.ResourceLoadCacheType cacheType, bool checkModifiedIfCached, Drarorel.Runtime.RuntimeCompletionHandler<T, Drarorel.Multiplayer.Providers.Models.ResourceProviderErrorTypes> onCompleted) where T : class;
        public abstract Drarorel.Runtime.RuntimeCompletion<T, Drarorel.Multiplayer.Providers.Models.ResourceProviderErrorTypes> LoadUrlResource<T>(string url, Drarorel.Multiplayer.Providers.Models.ResourceLoadCacheType caching, bool checkModifiedIfCached) where T : class;
    }
}
