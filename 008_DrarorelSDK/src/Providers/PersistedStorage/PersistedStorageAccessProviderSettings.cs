#region Using Directives

using System;

using Drarorel.Collections;
using Drarorel.Providers;

#endregion

namespace Drarorel.SDK.Providers.PersistedStorage
{
    /// <summary>
    /// A <see cref="PersistedStorageAccessProviderSettings"/> provider settings implementation.
    /// </summary>
    public class PersistedStorageAccessProviderSettings : ProviderSettings
    {
        #region Fields
        private TimeSpan saveInterval;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistedStorageAccessProviderSettings"/> class.
        /// </summary>
        public PersistedStorageAccessProviderSettings() { }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the storages Url mapping table.
        /// </summary>
        public CustomTable StorageToResourcesMap => GetTable("storageToResourcesMap");
        /// <summary>
        /// Gets the storages save timeout interval.
        /// </summary>
        public TimeSpan SaveInterval => GetTimeSpan("saveInterval", TimeSpan.Zero);
        #endregion
    }
}
