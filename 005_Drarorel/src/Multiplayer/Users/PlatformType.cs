namespace Drarorel.Multiplayer.Users
{
    /// <summary>
    /// Represents the platform the user is logged in with.
    /// </summary>
    public enum PlatformType : byte
    {
        /// <summary>
        /// Byte-backed values are fixed numbers; do not renumber them, as stored or sent values
        /// would map to other platforms. Zero means unknown.
        /// </summary>
        Unknown = 0,
        Web = 1,
        IOS = 2,
        Android = 3,
        WindowsPhone = 4,
        Facebook = 5,
        Email = 6,
    }
}
