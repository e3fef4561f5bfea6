namespace Drarorel.Multiplayer.Users.Events
{
    /// <summary>
    /// Represents the reason for session release.
    /// </summary>
    public enum SessionReleasedType : byte
    {
        /// <summary>
        /// Byte-backed with zero as the unset default; keep existing numbers stable when adding
        /// reasons.
        /// </summary>
        Undefined = 0,
        Expired = 1,
        Overridden = 2,
        Owner = 3,
        System = 4,
    }
}
