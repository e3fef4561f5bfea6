using System;

namespace Drarorel.Multiplayer.Gifts
{
    /// <summary>
    /// Enum describe the types of gifts.
    /// </summary>
    public enum GiftTypes : byte
    {
        /// <summary>
        /// System gift can allow create gift token.
        /// </summary>
        System = 0,

        /// <summary>
        /// User gift can allow create gift for own profile.
        /// </summary>
        User = 1,

        /// <summary>
        /// Both variant of gift can use for all games.
        /// </summary>
        Cross = 2
    }
}
