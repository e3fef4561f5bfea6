namespace Drarorel.Utilities {
    /// <summary>
    /// Utf8 is 0, the default. UTF8 and Hex are other names of Utf8 and Base16; Ansi is the
    /// single-byte Latin-1 text of HTTP lines.
    /// </summary>
    public enum EncodingMode : byte {
        Utf8,
        Ascii,
        Unicode,
        Base16,
        Base64,
        Ansi,
        Base64Unicode,
        UTF8 = Utf8,
        Hex = Base16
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
