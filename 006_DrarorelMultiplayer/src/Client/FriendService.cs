/*
 * Forwards friend operations to the inherited Invoke under "Friends." operation names. The
 * argument-free GetFriends is the GameFriend form with no completion handler, and Insert and
 * Remove pass the user ID as the call argument and ignore Invoke's return value, reporting only
 * through the optional handler.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Friends;
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.Client
{
    public class FriendService : ServiceBase, IGameFriendsService
    {
        public Collection<T> GetFriends<T>(CompletionHandler<Collection<T>> completionHandler = null) where T : UserFriend, new()
        {
            return Invoke("Friends.GetFriends", completionHandler);
        }

        public Collection<GameFriend> GetFriends()
        {
            return GetFriends<GameFriend>();
        }

        public void Insert(long userID, CompletionHandler<NullObject> completionHandler = null)
        {
            Invoke("Friends.Insert", completionHandler, userID);
        }

        public void Remove(long userID, CompletionHandler<NullObject> completionHandler = null)
        {
            Invoke("Friends.Remove", completionHandler, userID);
        }
    }
}
