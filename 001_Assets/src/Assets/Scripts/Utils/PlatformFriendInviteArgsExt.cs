/*
 * Picks the invite party who is not the local owner (the origin user unless that is the owner,
 * otherwise the invited user) and looks that user up in the owner's friend list.
 */
using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Plugins.Social;

namespace Assets.Scripts.Utils
{
    public static class PlatformFriendInviteArgsExt
    {
        public static UserFriend GetOpponent(this PlatformFriendInviteArgs args)
        {
            var opponentId = args.OriginUser != Pool.Pool.Model.Owner.UserID ? args.OriginUser : args.InvitedUser;
            return Pool.Pool.Model.Owner.Friends.Find(friend => friend.UserID == opponentId);
        }
    }
}
