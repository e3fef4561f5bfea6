/*
 * Room event payload for a connecting user; it wraps one RoomUser of user type T, written and read
 * under the key "user".
 */
using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Events
{
    /// <summary>
    /// T must derive from User and have a parameterless constructor.
    /// </summary>
    public class ConnectEventData<T> : Serializable where T : User, new()
    {
        private RoomUser<T> user;

        public ConnectEventData()
        {
        }

        public ConnectEventData(RoomUser<T> user)
        {
            this.user = user;
        }

        public RoomUser<T> User
        {
            get { return user; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("user", user);
        }

        public override void Deserialize(Parser parser)
        {
            user = parser.Read<RoomUser<T>>("user");
        }
    }
}
