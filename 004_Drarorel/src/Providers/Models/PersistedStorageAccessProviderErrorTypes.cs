/*
 * Error kinds for persisted storage providers; None is 0, the default.
 */
namespace Drarorel.Providers.Models {

    public enum PersistedStorageAccessProviderErrorTypes {
        None,
        ProviderNotInitialized,
        ProviderNotAvailable,
        Error
    }
}
