using Drarorel.Collections;
using Drarorel.Runtime;

namespace Drarorel.SDK.Providers.Models {
    public enum DeviceProviderInfoFormat {
        Short,
        Full
    }

    /// <summary>
    /// Device queries return a RuntimeCompletion that carries a value or a DeviceProviderErrorTypes
    /// error.
    /// </summary>
    public interface IDeviceProvider {
        /// <summary>
        /// The default format is Short.
        /// </summary>
        RuntimeCompletion<CustomTable,DeviceProviderErrorTypes> GetDeviceInfo(DeviceProviderInfoFormat format = DeviceProviderInfoFormat.Short);

        /// <summary>
        /// Opens the applications store page for download or puchase
        /// </summary>
        void OpenAppStore(RuntimeCompletionHandler<VoidResult, DeviceProviderErrorTypes> onCompleted = null, string packageName = "");

        /// <summary>
        /// Opens the applications store page for rating
        /// </summary>
        void OpenRateApp(RuntimeCompletionHandler<VoidResult, DeviceProviderErrorTypes> onCompleted = null, string packageName = "");


        /// <summary>
        /// Gets the battery level
        /// </summary>
        RuntimeCompletion<float, DeviceProviderErrorTypes> BatteryLevel();

        /// <summary>
        /// Gets the system language
        /// </summary>
        RuntimeCompletion<string, DeviceProviderErrorTypes> Language();

        /// <summary>
        /// Returns the system language as an ISO code.
        /// </summary>
        RuntimeCompletion<string, DeviceProviderErrorTypes> LanguageISO3();
    }
}
