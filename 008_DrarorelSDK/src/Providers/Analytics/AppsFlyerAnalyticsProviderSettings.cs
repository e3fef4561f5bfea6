/*
 * Read-only settings for the third-party analytics provider. String entries default to empty
 * strings instead of null, both logging switches default to on, and test mode defaults to off.
 */
namespace Drarorel.SDK.Providers.Analytics
{
    using Drarorel.Providers;

    public class AppsFlyerAnalyticsProviderSettings : ProviderSettings
    {
        public string AppID
        {
            get
            {
                return this.GetString("appId", string.Empty);
            }
        }

        public string Key
        {
            get
            {
                // Reads the entry named "Key" with a capital K, unlike the lower camel case keys
                // used nearby.
                return this.GetString("Key", string.Empty);
            }
        }

        public bool EnablePurchaseLogEvent
        {
            get
            {
                return this.GetBoolean("enablePurchaseLogEvent", true);
            }
        }

        public bool EnableLogEvent
        {
            get
            {
                return this.GetBoolean("enableLogEvent", true);
            }
        }

        public bool TestMode
        {
            get
            {
                return this.GetBoolean("testMode", false);
            }
        }
    }
}
