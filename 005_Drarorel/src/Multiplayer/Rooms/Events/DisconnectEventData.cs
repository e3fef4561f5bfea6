/*
 * Room event payload for a user leaving. It holds the user ID, status and role, the RoomLeaveMode,
 * and a TimeSpan named leaveAfterLastAccess. All five are set by the constructor or by Deserialize
 * and exposed read-only.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Events
{
    public class DisconnectEventData : Serializable
    {
        private long userID;
        private RoomUserStatus status;
        private RoomUserRole role;
        private RoomLeaveMode leaveMode;
        /// <summary>
        /// The time span is stored as the caller gives it. It is written with Builder.Write and
        /// read back with ReadTimeSpan under the same key.
        /// </summary>
        private TimeSpan leaveAfterLastAccess;

        public DisconnectEventData()
        {
        }

        /// <summary>
        /// The arguments map one to one onto the fields, in the order Serialize writes them.
        /// </summary>
        public DisconnectEventData(long userID, RoomUserStatus status, RoomUserRole role, RoomLeaveMode leaveMode, TimeSpan leaveAfterLastAccess)
        {
            this.userID = userID;
            this.status = status;
            this.role = role;
            this.leaveMode = leaveMode;
            this.leaveAfterLastAccess = leaveAfterLastAccess;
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

        public RoomLeaveMode LeaveMode
        {
            get { return leaveMode; }
        }

        public TimeSpan LeaveAfterLastAccess
        {
            get { return leaveAfterLastAccess; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("userID", userID);
            builder.Write("status", status);
            builder.Write("role", role);
            builder.Write("leaveMode", leaveMode);
            builder.Write("leaveAfterLastAccess", leaveAfterLastAccess);
        }

        /// <summary>
        /// Each of the three enums is read through ReadEnum with its own type and cast back. A key
        /// that is missing or renamed in Serialize would break this mirror.
        /// </summary>
        public override void Deserialize(Parser parser)
        {
            userID = parser.ReadInt64("userID");
            status = (RoomUserStatus)parser.ReadEnum(typeof(RoomUserStatus), "status");
            role = (RoomUserRole)parser.ReadEnum(typeof(RoomUserRole), "role");
            leaveMode = (RoomLeaveMode)parser.ReadEnum(typeof(RoomLeaveMode), "leaveMode");
            leaveAfterLastAccess = parser.ReadTimeSpan("leaveAfterLastAccess");
        }
    }
}
