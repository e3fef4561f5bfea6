/*
 * Serializable snapshot of a room: its identifier, creation time, key, profile and settings
 * tables, and the message history. The setters are protected, so only derived classes or
 * Deserialize fill it. Serialize leaves the message history out when the builder carries the
 * ES_EXCLUDE_MESSAGES parameter set to true.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms
{
    [Serializable]
    [Preserve]
    public class RoomModel : Serializable
    {
        /// <summary>
        /// Builder parameter name; when its value is true, Serialize writes null in place of the
        /// message array.
        /// </summary>
        public const string ES_EXCLUDE_MESSAGES = "s_e_m";

        protected Identifier roomID;
        protected DateTime createTime;

        protected string key;

        protected CustomTable profile;
        protected CustomTable settings;

        protected Collection<RoomMessage> messages;

        public RoomModel()
        {
        }

        public Identifier RoomID
        {
            get { return roomID; }
            protected set { roomID = value; }
        }

        /// <summary>
        /// Forwards to roomID.Index, so it depends on roomID having been set or read.
        /// </summary>
        public long Index
        {
            get { return roomID.Index; }
        }

        public DateTime CreateTime
        {
            get { return createTime; }
            protected set { createTime = value; }
        }

        public string Key
        {
            // Key has no setter; it is filled only by Deserialize or by derived classes through
            // the protected field.
            get { return key; }
        }

        public CustomTable Profile
        {
            get { return profile; }
            protected set { profile = value; }
        }

        public CustomTable Settings
        {
            get { return settings; }
            protected set { settings = value; }
        }

        public Collection<RoomMessage> Messages
        {
            get { return messages; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("roomID", roomID);
            builder.Write("time", createTime);
            builder.Write("key", key);
            builder.Write("profile", profile);
            builder.Write("settings", settings);

            builder.WriteArray("messages", builder.Param_GetValue(ES_EXCLUDE_MESSAGES, false) ? null : messages);
        }

        public override void Deserialize(Parser parser)
        {
            roomID = parser.ReadIdentifier("roomID");
            // The creation time is stored under "time", not "createTime", matching Serialize.
            createTime = parser.ReadDateTime("time");
            key = parser.ReadString("key", false);

            profile = parser.ReadTable("profile", null);
            settings = parser.ReadTable("settings", null);

            messages = parser.ReadCollection<RoomMessage>("messages");
        }
    }
}
