/*
 * Room event payload naming a user together with a RoomUserStatus and a RoomUserRole. The values
 * are fixed by the constructor or by Deserialize, and the properties are read-only.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Events
{
    public class ChangedEventData : Serializable
    {
        private long userID;
        private RoomUserStatus status;
        private RoomUserRole role;

        public ChangedEventData()
        {
        }

        public ChangedEventData(long userID, RoomUserStatus status, RoomUserRole role)
        {
            this.userID = userID;
            this.status = status;
            this.role = role;
        }

        public long UserID
        {
            get { return userID; }
        }

        public RoomUserStatus Status
        {
            get { return status; }
        }

        public RoomUserRole Role
        {
            get { return role; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("userID", userID);
            builder.Write("status", status);
            builder.Write("role", role);
        }

        /// <summary>
        /// The enums come back through ReadEnum with their type and are cast. The keys match those
        /// in Serialize, so an event round-trips unchanged.
        /// </summary>
        public override void Deserialize(Parser parser)
        {
            userID = parser.ReadInt64("userID");
            status = (RoomUserStatus)parser.ReadEnum(typeof(RoomUserStatus), "status");
            role = (RoomUserRole)parser.ReadEnum(typeof(RoomUserRole), "role");
        }
    }
}
