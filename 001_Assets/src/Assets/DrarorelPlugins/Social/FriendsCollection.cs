/*
 * Keeps a user's friends in two tables, one keyed by user ID and one keyed by network ID, together
 * with dirty flags and the time of the last platform sync. Both dirty flags start set. Update
 * replaces or merges the ID-keyed table from a sync result, then clears only the platform flag and
 * stamps the sync time. The two Set...Dirty methods raise a flag again so a new sync is needed.
 * UpdateState pushes presence changes onto friends already in the table.
 */
namespace Assets.DrarorelPlugins.Social
{
    using System;
    using Drarorel.Collections;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Friends;
    using Drarorel.Multiplayer.Users.Events;
    using Drarorel.Runtime.Services;
    using Drarorel.Utilities;

    public class FriendsCollection<TUserFriend>
        where TUserFriend : UserFriend, new()
    {
        /// <summary>
        /// Both flags start set, so a new collection counts as never synchronized.
        /// </summary>
        private FriendsCollectionStatus status = FriendsCollectionStatus.PlatformDirty | FriendsCollectionStatus.ExternalDirty;

        /// <summary>
        /// Stays MinValue until an Update gets past its error check.
        /// </summary>
        private DateTime platformSyncTime = DateTime.MinValue;

        private SyncTable<long, TUserFriend> friends = new SyncTable<long, TUserFriend>();

        private SyncTable<string, TUserFriend> externalFriends = new SyncTable<string, TUserFriend>();

        internal FriendsCollectionStatus Status
        {
            get
            {
                return this.status;
            }
        }

        internal DateTime PlatformSyncTime
        {
            get
            {
                return this.platformSyncTime;
            }
        }

        /// <summary>
        /// Exposes only the user-ID table; entries added by AddExternal do not appear here.
        /// </summary>
        internal ReadOnlyCollection<TUserFriend> Friends
        {
            get
            {
                return this.friends.Values;
            }
        }

        /// <summary>
        /// Adds the specified user friend.
        /// </summary>
        /// <param name="userFriend">The user friend.</param>
        public void Add(TUserFriend userFriend)
        {
            // Null is ignored without a log rather than stored.
            if (userFriend == null)
            {
                return;
            }

            this.friends.Add(userFriend.UserID, userFriend);
        }

        /// <summary>
        /// Adds the external.
        /// </summary>
        /// <param name="userFriend">The user friend.</param>
        public void AddExternal(TUserFriend userFriend)
        {
            if (userFriend == null)
            {
                return;
            }

            this.externalFriends.Add(userFriend.NetworkID, userFriend);
        }

        /// <summary>
        /// Updates the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <param name="action">The action.</param>
        internal void Update(CompletionArgs<Collection<TUserFriend>> args, UpdateAction action)
        {
            // On error the method returns before the try block, so PlatformDirty stays set and the
            // sync time is not touched.
            if (args.HasError)
            {
                Logger.WriteError(
                    "SocialPlugin.FriendsCollection.Update",
                    "Friends synchronization error: " + args.Error);
                return;
            }

            Logger.WriteDebug(
                "SocialPlugin.FriendsCollection.Update",
                "Friends synchronized. Count: " +
                (CollectionUtil.IsNullOrEmpty(args.Result) ? "null" : args.Result.Count.ToString()));

            // A null or empty result becomes an empty list: Set then empties the table, and Merge
            // leaves it unchanged.
            Collection<TUserFriend> newFriends = CollectionUtil.IsNullOrEmpty(args.Result)
                ? new Collection<TUserFriend>()
                : args.Result;

            try
            {
                switch (action)
                {
                    case UpdateAction.Set:
                        this.friends.Clear();

                        for (int i = 0; i < newFriends.Count; i++)
                        {
                            // The indexer overwrites, so if the result holds two entries with the
                            // same UserID, the later one wins.
                            this.friends[newFriends[i].UserID] = newFriends[i];
                        }

                        break;
                    case UpdateAction.Merge:
                        for (int i = 0; i < newFriends.Count; i++)
                        {
                            // Friends missing from the result are kept; those present are replaced
                            // by the new object.
                            this.friends[newFriends[i].UserID] = newFriends[i];
                        }

                        break;
                    default:
                        break;
                }
            }
            finally
            {
                // This runs in finally, so even if a step in the switch throws, the collection is
                // still marked synchronized.
                this.status &= ~FriendsCollectionStatus.PlatformDirty;
                this.platformSyncTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        /// <returns>
        ///   <c>true</c> if [is state updated] [the specified event data]; otherwise, <c>false</c>.
        /// </returns>
        internal bool UpdateState(UserStateChangeEventData eventData)
        {
            if (eventData == null)
            {
                return false;
            }

            TUserFriend userFriend;

            // Only friends already known by UserID are updated; a state change for anyone else
            // returns false and is dropped.
            if (this.friends.TryGetValue(eventData.UserID, out userFriend))
            {
                userFriend.State = eventData.State;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the platform friends dirty.
        /// </summary>
        internal void SetPlatformFriendsDirty()
        {
            // Bitwise OR raises this flag and leaves ExternalDirty as it was.
            this.status |= FriendsCollectionStatus.PlatformDirty;
        }

        /// <summary>
        /// Sets the external friends dirty.
        /// </summary>
        internal void SetExternalFriendsDirty()
        {
            this.status |= FriendsCollectionStatus.ExternalDirty;
        }
    }
}
