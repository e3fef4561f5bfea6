namespace Drarorel.Runtime {
    /// <summary>
    /// Lifecycle stages in declaration order, starting from Unknown (0).
    /// </summary>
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
    }
}
