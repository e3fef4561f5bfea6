using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Events.User
{
    /// <summary>
    /// Dispatched when a user's product changed (because of paying for it or losing the bet).
    /// </summary>
    internal class UserProductChangedEvent : AbstractEvent
    {
        /// <summary>
        /// The id of the user whose product changed, which may be someone other than the local
        /// player.
        /// </summary>
        public long UserID;
        public UserProduct Product;

        public UserProductChangedEvent(long userID, UserProduct product)
        {
            UserID = userID;
            Product = product;
        }
    }
}
