/*
 * Defines the numeric room message types and the envelope that carries them. A RoomMessage holds
 * the room, an ID, a creation time, a type, flags, a sender, a list of recipient IDs, a payload
 * and a turn number. On the way in, Deserialize reads the type first and hands the parser to
 * EventDataProvider. The provider picks the payload reader registered for that type, or falls back
 * to reading unknown data. The turn number is written and read only when the builder's or parser's
 * version is at least VersionInfo.V040300.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Runtime;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms
{
    /// <summary>
    /// Short constants used as the type of a RoomMessage; the Description attributes sketch the
    /// payload text for each type.
    /// </summary>
    public class RoomMessageType
    {
        public const short UNDEFINED = 0;

        [Description("{\"user\":\"{ROOM_USER}\",\"requiredRole\":{REQUIRED_ROLE}}")]
        public const short CONNECT = 1;

        [Description("{\"leaveMode\":\"LEAVE_MODE\"}")]
        public const short DISCONNECT = 2;

        [Description("ROOM SERVER WILL BE REMOVED")]
        public const short DEPRECATED = 3;

        [Description("{\"text\":\"....\"}")]
        public const short TEXT = 4;

        [Description("{\"role\":ROOM_USER_ROLE_NUMBER}")]
        public const short USER_ROLE_CHANGED = 5;

        [Description("MATCH START DATA")]
        public const short MATCH_START_REQUEST = 10;

        [Description(
            "{\"matchID\":\"\",\"match\":{...},\"bet\":{\"error\":\"\",\"value\":0,\"currency\":\"COINS\",\"winner_userID\":\"\"},\"competition\":{\"activityID\":\"\",\"groupID\":\"\",\"typeID\":\"\",\"tokenID\":\"\",\"players\":[{\"userID\":\"\",\"coins\":0,\"activityID\":\"\",\"winnings\":0,\"rank\":0,\"betRank\":0}],\"statusID\":0}}")]
        public const short MATCH_START = 11;

        [Description("MATCH END DATA")]
        public const short MATCH_END_REQUEST = 12;

        [Description(
                "{\"matchID\":\"\",\"matchName\":\"\",\"bet\":{\"error\":\"\",\"value\":0,\"currency\":\"COINS\",\"winner_userID\":\"\"},\"competition\":{\"activityID\":\"\",\"groupID\":\"\",\"typeID\":\"\",\"tokenID\":\"\",\"players\":[{\"userID\":\"\",\"coins\":0,\"activityID\":\"\",\"winnings\":0,\"rank\":0,\"betRank\":0}],\"statusID\":0}}")]
        public const short MATCH_END = 13;

        /// <summary>
        /// REMATCH and REPORT carry no Description attribute.
        /// </summary>
        public const short REMATCH = 14;
        public const short REPORT = 15;
    }

    [Serializable]
    public class RoomMessage : Serializable, IDisposable, IEventData
    {
        private Identifier roomID;
        private int id;
        private DateTime createTime;
        private short type;
        private RoomMessageFlags flags;
        private long from;
        private Collection<long> to;
        /// <summary>
        /// The payload is typed only as ISerializable; its concrete type depends on the message
        /// type and on what was registered for it.
        /// </summary>
        private ISerializable data;
        private short turnID;

        public RoomMessage()
        {
        }

        /// <summary>
        /// turnID defaults to 0, the same value a message keeps after Deserialize from a parser
        /// below VersionInfo.V040300.
        /// </summary>
        public RoomMessage(Identifier roomID, int messageID, DateTime createTime, short type, RoomMessageFlags flags, long from, Collection<long> to, ISerializable data, short turnID = 0)
        {
            this.roomID = roomID;
            id = messageID;
            this.createTime = createTime;

            this.type = type;
            this.flags = flags;

            this.from = from;
            this.to = to;

            this.data = data;
            this.turnID = turnID;
        }

        public Identifier RoomID
        {
            get { return roomID; }
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public DateTime CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        public short Type
        {
            get { return type; }
        }

        public RoomMessageFlags Flags
        {
            get { return flags; }
        }

        public long From
        {
            get { return from; }
            set { from = value; }
        }

        public Collection<long> To
        {
            get { return to; }
        }

        public ISerializable Data
        {
            get { return data; }
        }

        public short TurnID
        {
            get { return turnID; }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("roomID", roomID);
            builder.Write("id", id);
            builder.Write("createTime", createTime);
            builder.Write("type", type);
            builder.Write("flags", flags);
            builder.Write("from", from);
            builder.WriteCollectionInt64("to", to);
            // The payload is written generically under "data". Reading it back as its concrete
            // class needs a type registered for this message's type.
            builder.Write("data", data);

            // Builders below VersionInfo.V040300 leave out turnID entirely.
            if (builder.Version >= VersionInfo.V040300)
            {
                builder.Write("turnID", turnID);
            }
        }

        public override void Deserialize(Parser parser)
        {
            roomID = parser.ReadIdentifier("roomID");
            id = parser.ReadInt32("id");
            createTime = parser.ReadDateTime("createTime");
            type = parser.ReadInt16("type");
            flags = (RoomMessageFlags)parser.ReadEnum(typeof(RoomMessageFlags), "flags");
            from = parser.ReadInt64("from");
            to = parser.ReadCollectionInt64("to");
            // The type must already be read at this point, since it selects the payload reader. An
            // unregistered type falls back to ReadUnknown. A result that is not ISerializable
            // leaves data null, because of the as cast.
            data = EventDataProvider.Parse(type, parser) as ISerializable;

            // Below VersionInfo.V040300 no turnID is read, so it keeps its default of 0.
            if (parser.Version >= VersionInfo.V040300)
            {
                turnID = parser.ReadInt16("turnID");
            }
        }
    }
}
