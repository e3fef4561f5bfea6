/*
 * Int-backed application lifecycle stages numbered in declaration order from Unknown (0) to
 * Resumed (12).
 */
namespace Drarorel.Runtime {
    public enum ApplicationStatus {
        Unknown,
        Initializing,
        Initialized,
        UserConnecting,
        UserConnected,
        Running,
        Suspending,
        Suspended,
        Resuming,
        Quitting,
        Opening,
        Opened,
        Resumed,

        // Other names callers use for the stages above.
        Launching = Initializing,
        Preloaded = UserConnecting,
        WAIT_TO_CONNECT_USER = UserConnecting,
        CONNECTED_USER = UserConnected,
        StartSessionCompleted = Running,
        /// <summary>
        /// Background equals Suspended, 7, so a switch cannot have case labels for both names.
        /// </summary>
        Background = Suspended,
        Terminating = Quitting,
    }
}
