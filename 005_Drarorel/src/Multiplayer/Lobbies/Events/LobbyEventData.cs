/*
 * Event payload describing a lobby: a token ID, a key, a LobbyStatus, the room's Identifier and an
 * optional ServerDescriptor. The fields are protected so derived events can reach them. The
 * setters are internal, except RoomID, which any caller may set. Serialize and Deserialize use
 * matching keys, so the payload round-trips through Builder and Parser.
 */
using System;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Lobbies.Events
{
    [Serializable]
    public class LobbyEventData : Serializable, IEventData
    {
        protected string tokenID;
        protected string key;
        protected LobbyStatus status;
        protected ServerDescriptor roomServer;
        protected Identifier roomID;

        public LobbyEventData()
        {
        }

        /// <summary>
        /// roomServer defaults to null for events that name no room server; it is still written
        /// under "roomServer".
        /// </summary>
        public LobbyEventData(string tokenID, string key, LobbyStatus status, Identifier roomID, ServerDescriptor roomServer = null)
        {
            this.tokenID = tokenID;
            this.key = key;
            this.status = status;
            this.roomServer = roomServer;
            this.roomID = roomID;
        }

        public string TokenID
        {
            get { return tokenID; }
            internal set { tokenID = value; }
        }

        public string Key
        {
            get { return key; }
        }

        public LobbyStatus Status
        {
            get { return status; }
            internal set { status = value; }
        }

        public ServerDescriptor RoomServer
        {
            get { return roomServer; }
            internal set { roomServer = value; }
        }

        public Identifier RoomID
        {
            get { return roomID; }
            set { roomID = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("tokenID", tokenID);
            builder.Write("key", key);
            builder.Write("status", status);
            builder.Write("roomServer", roomServer);
            builder.Write("roomID", roomID);
        }

        public override void Deserialize(Parser parser)
        {
            tokenID = parser.ReadString("tokenID", false);
            key = parser.ReadString("key", false);
            // ReadEnum is given the enum type, and its result is cast back to LobbyStatus.
            status = (LobbyStatus)parser.ReadEnum(typeof(LobbyStatus), "status");
            // Read<ServerDescriptor> restores the nested descriptor that Builder.Write stored
            // under the same key.
            roomServer = parser.Read<ServerDescriptor>("roomServer");
            roomID = parser.ReadIdentifier("roomID");
        }
    }
}
