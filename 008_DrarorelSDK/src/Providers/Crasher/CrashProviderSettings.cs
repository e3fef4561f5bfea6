/*
 * Crash reporting provider settings kept in the inherited key/value store. The app id and package
 * name default to null when missing, and exception logging and automatic upload default to true.
 * PackageName is stored under the "packageId" key, not under a key matching its property name.
 */
namespace Drarorel.SDK.Providers.Crasher
{
    using Drarorel.Providers;

    public class CrashProviderSettings : ProviderSettings
    {
        public string AppID
        {
            get
            {
                return this.GetString("appId", null);
            }

            set
            {
                this.Add("appId", value);
            }
        }

        public bool ExceptionLogging
        {
            get
            {
                return this.GetBoolean("exceptionLogging", true);
            }

            set
            {
                this.Add("exceptionLogging", value);
            }
        }

        public string PackageName
        {
            get
            {
                return this.GetString("packageId", null);
            }

            set
            {
                this.Add("packageId", value);
            }
        }

        public bool AutoUpload
        {
            get
            {
                return this.GetBoolean("autoUpload", true);
            }

            set
            {
                this.Add("autoUpload", value);
            }
        }
    }
}
