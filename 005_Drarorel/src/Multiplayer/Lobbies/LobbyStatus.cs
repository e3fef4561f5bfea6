using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Lobbies
{
    /// <summary>
    /// None is zero, so a default value means no lobby status.
    /// </summary>
    public enum LobbyStatus : byte
    {
        None = 0,

        Joined = 1,

        Expired = 2,

        Moved = 3,

        /// <summary>
        /// The join found a room server: the same event as Joined, under the name the game reads.
        /// </summary>
        FoundServer = Joined
    }

}
