/*
 * Exposes the resource provider's configuration as read-only properties, each reading one named
 * setting through the inherited ProviderSettings getters and passing a fallback value.
 */
#region Using Directives


using Drarorel.Collections;
using Drarorel.Providers;

#endregion

namespace Drarorel.SDK.Providers.ResourceSystem
{
    /// <summary>
    /// A <see cref="ResourceProviderSettings"/> is the configuration section of ResourceProvider.
    /// </summary>
    public class ResourceProviderSettings : ProviderSettings
    {
        public ResourceProviderSettings() { }

        #region Properties

        /// <summary>
        /// The fallback is null, so callers must handle an unset root URL.
        /// </summary>
        public string CdnRootUrl => GetString("url", null);
        public int BundleID => GetInt32("bundleId", 0);
        public bool FileCacheEnabled => GetBoolean("fileCache.enabled", true);
        /// <summary>
        /// The key is spelled "memorycache", unlike "fileCache" above, and configuration files must
        /// use that exact spelling.
        /// </summary>
        public bool MemoryCacheEnabled => GetBoolean("memorycache.enabled", true);
        public bool LoadUrlUseCoroutine => GetBoolean("loadUrl.useCoroutine", true);

        #endregion
    }
}
