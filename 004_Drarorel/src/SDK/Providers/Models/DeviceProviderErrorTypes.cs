/*
 * Device provider error kinds; values 0 to 3 share names with the other provider error enums, and
 * the rest follow from 4.
 */
namespace Drarorel.SDK.Providers.Models {
    public enum DeviceProviderErrorTypes {
        None,
        ProviderNotInitialized,
        ProviderNotAvailable,
        Error,
        ProviderNotSupported,
        MethodNotImplemented,
        UnknowDeviceInfoFormat,
        Exception,
        NativeError,
        Unknown,
        NotSupported,
        NotSupportedException,
        JavaException,
        OpenCompleteResultCode
    }
}
