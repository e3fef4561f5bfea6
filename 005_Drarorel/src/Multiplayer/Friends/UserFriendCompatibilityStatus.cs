/*
 * Declares a byte friend compatibility status: Compatible (0) or Incompatible (1).
 */
namespace Drarorel.Multiplayer.Friends
{
    public enum UserFriendCompatibilityStatus : byte
    {
        Compatible = 0,
        Incompatible = 1,
    }

}
