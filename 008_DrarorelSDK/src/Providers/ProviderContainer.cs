#region Using Directives

using System;

using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Models;
using Drarorel.Runtime.Providers;
using Drarorel.Providers.Models;
using MpModels = Drarorel.Multiplayer.Providers.Models;
using MultiplayerUsers = Drarorel.Multiplayer.Users;

#endregion

namespace Drarorel.SDK.Providers
{
    /// <summary>
    /// A <see cref="ProviderContainer"/> class enables the find and creation of the active providers loaded into the game instance.
    /// </summary>
    public static class ProviderContainer
    {
        #region Fields
        private static ProviderInstanceLocator locator;
        #endregion
        #region Constructors
        /// <summary>
        /// The static constructor binds the locator once; Reset must be called again if
        /// ContainerProvider.Providers is replaced.
        /// </summary>
        static ProviderContainer()
        {
            Reset();
        }
        #endregion
        #region Methods
        internal static void Reset()
        {
            // Keeps a snapshot of the providers reference; the Get* helpers below read
            // ContainerProvider.Providers directly and so always see the current value.
            locator = ContainerProvider.Providers;
        }

        internal static Collection<UnknownItem> GetState()
        {
            return locator.GetState();
        }

        /// <summary>
        /// Does nothing; the locator stays bound after a call to Clear.
        /// </summary>
        internal static void Clear() { }

        /// <summary>
        /// Gets all the provider instances that implement <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The provider type to find, usually an interface type.</typeparam>
        /// <returns>All the provider instances that implement <typeparamref name="T"/>.</returns>
        public static Collection<T> GetInstancesOf<T>() where T : class
        {
            return locator.GetInstancesOf<T>();
        }

        /// <summary>
        /// Gets a provider instance of the specified <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The provider type to create, usually an interface type.</typeparam>
        /// <returns>A new provider instance.</returns>
        public static T Get<T>() where T : class
        {
            // Calls the locator's Get rather than TryGet, so a provider that is not found goes
            // through the locator's Get path instead of returning null.
            return locator.Get<T>();
        }

        /// <summary>
        /// Gets a provider instance of the specified <typeparamref name="T"/>, or <see langword="null"/> if the provider was not found.
        /// </summary>
        /// <typeparam name="T">The provider type to create, usually an interface type.</typeparam>
        /// <returns>A new provider instance, or <see langword="null"/> if the provider was not found.</returns>
        public static T TryGet<T>() where T : class
        {
            return locator.TryGet<T>();
        }

        /// <summary>
        /// Gets a provider instance of the specified <typeparamref name="TInterface"/>.
        /// </summary>
        /// <typeparam name="TInterface">The provider type to create, usually an interface type.</typeparam>
        /// <typeparam name="T">The concrete provider type to return.</typeparam>
        /// <returns>A new provider instance.</returns>
        public static T Get<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            // Resolves by TInterface and downcasts; it returns null when the registered instance
            // is not of type T.
            return locator.Get<TInterface>() as T;
        }

        /// <summary>
        /// Gets a provider instance of the specified <see cref="Type"/>.
        /// </summary>
        /// <param name="t">The <see cref="Type"/> of the provider to create.</param>
        /// <typeparam name="T">The provider type to create, usually an interface type.</typeparam>
        /// <returns>A new provider instance.</returns>
        public static T Get<T>(Type t) where T : class
        {
            return locator.Get(t) as T;
        }

        /// <summary>
        /// Gets a provider instance of the specified <see cref="Type"/>, or <see langword="null"/> if the provider was not found.
        /// </summary>
        /// <param name="t">The <see cref="Type"/> of the provider to create.</param>
        /// <typeparam name="T">The provider type to create, usually an interface type.</typeparam>
        /// <returns>A new provider instance, or <see langword="null"/> if the provider was not found.</returns>
        public static T TryGet<T>(Type t) where T : class
        {
            return locator.TryGet(t) as T;
        }

        /// <summary>
        /// Gets the store provider instance.
        /// </summary>
        /// <param name="t">The store provider type.</param>
        /// <returns>The store provider instance, or <see langword="null"/> if no provider of the specified type was found.</returns>
        public static MpModels.IStoreProvider GetStore(MpModels.StoreProviderImplementationTypes t = MpModels.StoreProviderImplementationTypes.Native)
        {
            MpModels.IStoreProvider provider = null;
            // Every enum value other than the two handled here returns null.
            switch (t)
            {
                case MpModels.StoreProviderImplementationTypes.Native:
                    // Native looks up the general store interface, while Prime31 asks only for its
                    // own derived interface.
                    provider = ContainerProvider.Providers.TryGet<MpModels.IStoreProvider>();
                    break;
                case MpModels.StoreProviderImplementationTypes.Prime31:
                    provider = ContainerProvider.Providers.TryGet<MpModels.IPrime31StoreProvider>();
                    break;
            }
            return provider;
        }

        /// <summary>
        /// Gets the text provider instance.
        /// </summary>
        /// <returns>The text provider instance.</returns>
        public static MpModels.ITextProvider GetText()
        {
            return ContainerProvider.Providers.TryGet<MpModels.ITextProvider>();
        }

        /// <summary>
        /// Gets the resources provider instance.
        /// </summary>
        /// <returns>The resources provider instance.</returns>
        public static MpModels.IResourcesProvider GetResources()
        {
            return ContainerProvider.Providers.TryGet<MpModels.IResourcesProvider>();
        }

        /// <summary>
        /// Gets a newly created social provider.
        /// </summary>
        /// <param name="network">The social network of the provider to create.</param>
        /// <returns>Gets a social provider instance of the specified <see cref="MultiplayerUsers.NetworkType"/>.</returns>
        public static MpModels.ISocialProvider GetSocial(MultiplayerUsers.NetworkType network = MultiplayerUsers.NetworkType.Facebook)
        {
            MpModels.ISocialProvider provider = null;
            // Only Facebook and Google are mapped; any other network type returns null.
            switch (network)
            {
                case MultiplayerUsers.NetworkType.Facebook:
                    provider = ContainerProvider.Providers.TryGet<MpModels.IFacebookSocialProvider>();
                    break;
                case MultiplayerUsers.NetworkType.Google:
                    provider = ContainerProvider.Providers.TryGet<MpModels.IGoogleSocialProvider>();
                    break;
            }
            return provider;
        }

        /// <summary>
        /// Gets the analytics provider instance.
        /// </summary>
        /// <returns>The analytics provider instance.</returns>
        public static IAnalyticsProvider GetAnalytics()
        {
            return ContainerProvider.Providers.TryGet<IAnalyticsProvider>();
        }

        /// <summary>
        /// Gets the ads provider instance.
        /// </summary>
        /// <param name="t">The ads provider type.</param>
        /// <returns>The ads provider instance, or <see langword="null"/> if no provider of the specified type was found.</returns>
        public static MpModels.IAdsProvider GetAds(MpModels.AdsProviderImplementationTypes t)
        {
            MpModels.IAdsProvider provider = null;
            // Both ad types resolve through their own interfaces; an unlisted type returns null.
            switch (t)
            {
                case MpModels.AdsProviderImplementationTypes.Fyber:
                    provider = ContainerProvider.Providers.TryGet<MpModels.IFyberAdsProvider>();
                    break;
                case MpModels.AdsProviderImplementationTypes.Trialpay:
                    provider = ContainerProvider.Providers.TryGet<MpModels.ITrialpayAdsProvider>();
                    break;
            }
            return provider;
        }

        /// <summary>
        /// Gets the persisted data storages access provider instance.
        /// </summary>
        /// <returns>The persisted data storages access provider instance.</returns>
        public static IPersistedStorageAccessProvider GetPersistedStorageAccess()
        {
            return ContainerProvider.Providers.TryGet<IPersistedStorageAccessProvider>();
        }
        #endregion
    }
}
