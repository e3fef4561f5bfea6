namespace Drarorel.Runtime {
    /// <summary>
    /// Byte-backed; Default is 0. The locators know three lifetimes: Default (a new instance on
    /// each request), Singleton (one instance kept) and Pooling (reused instances, reset on
    /// release). The other names are the callers' names for one of these and share its value.
    /// </summary>
    public enum LocatorMode : byte {
        Default,
        Singleton,
        Pooling,

        Transient = Default,
        Local = Default,
        Factory = Default,
        AlwaysConstruct = Default,

        PerRequestLifeTime = Singleton,
        SingleInstance = Singleton,
        Static = Singleton,
        Shared = Singleton,
        Global = Singleton,
        Persisted = Singleton,
        OverrideFirstRegisteredEntryIfExists = Singleton,

        /// <summary>
        /// Instances that are used by one thread at a time and reset for the next use.
        /// </summary>
        PerThread = Pooling
    }
}
