/*
 * Chooses the cloud save backend: a DummyProvider when the configuration disables cloud, otherwise
 * it logs and returns a GoogleProvider built from that configuration.
 */
namespace Drarorel.ClientSDK.Cloud {

    using Drarorel.ClientSDK.Cloud.Providers;
    using Drarorel.Diagnostics;

    class CloudProviderFactory {

        public CloudProviderFactory () {
        }

        internal static IProvider GetCloudProvider(CloudConfiguration config) {
            if (!config.EnableCloud) {
                return new DummyProvider();
            }
            Logger.WriteDebug(CloudManager.TAG, "Creating real Cloud for android, using Google provider.");
            return new GoogleProvider(config);
        }
    }
}
