/*
 * Device provider settings with a readable and writable list of package names stored under
 * "packageNames".
 */
namespace Drarorel.SDK.Providers.Device
{
    using Drarorel.Collections;
    using Drarorel.Providers;

    public class DeviceProviderSettings : ProviderSettings
    {
        public CustomList PackageNames
        {
            get
            {
                return this.GetList("packageNames");
            }

            set
            {
                this.Add("packageNames", value);
            }
        }
    }
}
