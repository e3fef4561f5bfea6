namespace Drarorel.Runtime {
    /// <summary>
    /// Byte-backed; Default is 0.
    /// </summary>
    public enum LocatorMode : byte {
        Default,
        Singleton,
        Pooling
    }
}
