namespace Drarorel.Utilities {
    /// <summary>
    /// Utf8 is 0, the default.
    /// </summary>
    public enum EncodingMode : byte {
        Utf8,
        Ascii,
        Unicode,
        Base16,
        Base64
    }

    /// <summary>
    /// None is 0.
    /// </summary>
    public enum PersistTypes : byte {
        None,
        Simple,
        MemoryMapped
    }
}
