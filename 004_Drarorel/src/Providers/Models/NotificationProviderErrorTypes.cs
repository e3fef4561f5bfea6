/*
 * Error kinds for notification providers; None, value 0, is the default.
 */
namespace Drarorel.Providers.Models {
    public enum NotificationProviderErrorTypes {
        None,
        ProviderNotInitialized,
        ProviderNotAvailable,
        Error
    }
}
