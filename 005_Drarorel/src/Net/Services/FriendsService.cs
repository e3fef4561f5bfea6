using Drarorel.Collections;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Friends.Services;
using Drarorel.Principal;
using Drarorel.Runtime.Services;

namespace Drarorel.Net.Services
{
    /// <summary>
    /// self-service to maintain a list of friends.
    /// </summary>
    public class FriendsService : ServiceBase, IFriendsService
    {
        /// <summary>
        /// Constructor FriendsService.
        /// </summary>
        public FriendsService()
        {
        }

        /// <summary>
        /// Get an array of user's friends.
        /// </summary>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public Collection<TUserFriend> GetFriends<TUserFriend>(CompletionHandler<Collection<TUserFriend>> completionHandler = null)
            where TUserFriend : UserFriend, new()
        {
            // The string names the server method and must match it exactly; the result is null
            // when the call completes through the handler instead of returning.
            return Invoke<Collection<TUserFriend>>("Friends.GetFriends", completionHandler);
        }

        /// <summary>
        /// Save a new friend ID into user data.
        /// </summary>
        /// <param name="userID">Required friend user ID</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Insert(long userID, CompletionHandler<NullObject> completionHandler = null)
        {
            // The user ID is sent as the single positional argument after the handler, so argument
            // order must match the server method.
            Invoke<NullObject>("Friends.Insert", completionHandler, userID);
        }

        /// <summary>
        /// Remove a friend ID from user data.
        /// </summary>
        /// <param name="userID">Required friend user ID</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Remove(long userID, CompletionHandler<NullObject> completionHandler = null)
        {
            // Same call shape as Insert; only the method name differs.
            Invoke<NullObject>("Friends.Remove", completionHandler, userID);
        }
    }
}
