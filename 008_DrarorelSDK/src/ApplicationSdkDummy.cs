/*
 * Provides a minimal application framework that registers only the provider locator and the
 * analytics provider context before the base creation runs. Every other hook is turned off or left
 * empty: no user connect on start, no plugins, null communicator settings, empty configuration
 * strings, and empty handlers for log messages, status changes, reset and start completion.
 */
namespace Drarorel.SDK
{
    using Drarorel.Context;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Providers;
    using Drarorel.Runtime;
    using Drarorel.Runtime.Models;
    using Drarorel.Runtime.Providers;
    using Drarorel.SDK.Diagnostics;
    using Drarorel.SDK.Providers;
    using Drarorel.SDK.Providers.Analytics;
    using Drarorel.SDK.Utilities;
    using Drarorel.Threading;

    public class ApplicationSdkDummy : ApplicationFramework
    {
        public ApplicationSdkDummy()
        {
        }

        /// <summary>
        /// Follows the same order as ApplicationSdk.Create, but it records no root timestamp and
        /// registers no persisted-storage provider.
        /// </summary>
        internal override void Create()
        {
            // initialize the container provider
            ContainerProvider.Register<IProviderInstanceLocator>(new ProviderInstanceLocator());

            // initialize the provider container
            ProviderContainer.Reset();

            // initialize the core SDK providers
            var providers = ContainerProvider.Providers.RegisterAll(AnalyticsProviderBase.CreateLocatorContext());
            ProviderManager.RegisterContext(providers.CreateInstance());

            base.Create();
        }

        protected override bool ConnectUserOnAppStart
        {
            // Always false, so no user connection is asked for at application start.
            get { return false; }
        }

        protected override void OnRegisterPlugins(ApplicationContext context)
        {
        }

        /// <summary>
        /// Create the communicator dispatcher.
        /// </summary>
        protected override IDispatcher CreateDispatcher()
        {
            // A plain Dispatcher is built here because there is no server detection step.
            return new Dispatcher();
        }

        /// <summary>
        /// Create the communicator settings
        /// </summary>
        protected override Drarorel.Net.ICommunicatorSettings CreateCommunicatorSettings()
        {
            // Null means no communicator settings are supplied.
            return null;
        }

        protected override void LoadConfiguration(
            out string configXml,
            out string persistedDataPath,
            out string cacheDataPath,
            out string dataPath,
            out string streamingAssetsPath)
        {
            // All five outputs are empty strings, so no configuration or data paths are loaded.
            configXml = string.Empty;
            persistedDataPath = string.Empty;
            cacheDataPath = string.Empty;
            dataPath = string.Empty;
            streamingAssetsPath = string.Empty;
        }

        /// <summary>
        /// Log messages are dropped.
        /// </summary>
        protected override void OnWriteMessage(ClientLogMessage logMessage)
        {
        }

        protected override void OnConnectionStatusChanged(
            Drarorel.Net.ConnectionStatus oldStatus,
            Drarorel.Net.ConnectionStatus newStatus)
        {
        }

        protected override void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
        {
        }

        protected override bool TryRestoreSessionOnResume()
        {
            // Always false, so no session is restored when the application resumes.
            return false;
        }

        protected override void OnReset(ResetFlags flags)
        {
        }

        protected override void OnStartFinished()
        {
        }
    }
}
