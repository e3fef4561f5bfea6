/*
 * Base for crash reporters: it names the analytics event its initialization is logged under and,
 * on a settings update, carries the crash-specific fields across after the base handling.
 */
namespace Drarorel.SDK.Providers.Crasher
{
    /// <summary>
    /// Base of the crash reporting providers.
    /// </summary>
    public abstract class CrashProviderBase : ProviderBase<CrashProviderSettings>, ICrashProvider
    {
        public override string AnalyticsInitLogEvent()
        {
            return "crash-inited";
        }

        protected override void OnUpdateSettings(CrashProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);

            // Fields other than these four keep what this.settings held, unless the base call
            // above changed them.
            this.settings.AppID = newSettings.AppID;
            this.settings.PackageName = newSettings.PackageName;
            this.settings.ExceptionLogging = newSettings.ExceptionLogging;
            this.settings.AutoUpload = newSettings.AutoUpload;
        }
    }
}
