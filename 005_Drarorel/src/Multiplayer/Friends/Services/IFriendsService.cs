using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using System;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Users;

namespace Drarorel.Multiplayer.Friends.Services
{
    /// <summary>
    /// Friends service interface.
    /// </summary>
    public interface IFriendsService : IService, IPoolable, IDisposable
    {
        /// <summary>
        /// <para>Returns a collection of friends.</para>
        /// </summary>
        /// <param name="completionHandler">Callback object.</param>
        /// <typeparam name="T">Friend type.</typeparam>
        /// <returns>List of friends.</returns>
        Collection<T> GetFriends<T>(CompletionHandler<Collection<T>> completionHandler = null) where T : UserFriend, new();

        /// <summary>
        /// <para>Insert friend between current user and target.</para>
        /// </summary>
        /// <param name="userID">The target user ID.</param>
        /// <param name="completionHandler">Callback object.</param>
        void Insert(long userID, CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>Delete friend between current user and target.</para>
        /// </summary>
        /// <param name="userID">The target user ID.</param>
        /// <param name="completionHandler">Callback object.</param>
        void Remove(long userID, CompletionHandler<NullObject> completionHandler = null);
    }
}
