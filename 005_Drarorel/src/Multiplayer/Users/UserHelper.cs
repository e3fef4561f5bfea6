/*
 * Classifies raw user ids: any positive id is a user, ids 1 to 999 count as computer users, and 0
 * means no user, so a negative id is neither a user nor null.
 */
using Drarorel;

using Drarorel.Multiplayer;

namespace Drarorel.Multiplayer.Users
{
    public static class UserHelper
    {
        public static bool Is(long userID)
        {
            return userID > 0;
        }
        public static bool IsComputer(long userID)
        {
            return userID > 0 && userID < 1000;
        }
        public static bool IsNull(long userID)
        {
            return userID == 0;
        }
        public static bool IsNotNull(long userID)
        {
            return userID != 0;
        }
    }
}
