/*
 * Provider contract: settings arrive as a CustomTable through Init and UpdateSettings, Status
 * reports a ProviderStatusType stage, and DeInit and Destroy wind it down.
 */
using Drarorel.Collections;

namespace Drarorel.Providers {
    /// <summary>
    /// Int-backed stages; None is 0, the value of an unset field.
    /// </summary>
    public enum ProviderStatusType : int {
        None,
        Initializing,
        Initialized,
        FailedToInitialize,
        DeInitializing,
        DeInitialized,
        Destroying,
        Destroyed
    }

    public interface IProvider {
        string TAG {
            get;
            set;
        }
     
        ProviderStatusType Status { get; }

        void Init(CustomTable settings);
        void DeInit();
        void Destroy();

        void UpdateSettings(CustomTable settings);
    }
}
