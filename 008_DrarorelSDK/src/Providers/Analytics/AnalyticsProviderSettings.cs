/*
 * Analytics provider settings with one read-only boolean flag, false when the key is absent.
 */
namespace Drarorel.SDK.Providers.Analytics
{
    using Drarorel.Providers;

    public class AnalyticsProviderSettings : ProviderSettings
    {
        public bool ResendHockeyAppCrashLogs
        {
            get
            {
                return this.GetBoolean("resendHockeyAppCrashLogs", false);
            }
        }
    }
}
