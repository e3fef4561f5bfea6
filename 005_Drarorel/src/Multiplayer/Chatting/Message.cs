namespace Drarorel.Multiplayer.Chatting
{
    using Drarorel.Multiplayer.Users;
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// A message between users: its type, the identifier that tells the receiver how to read the
    /// data, the time it was created, the data and the sender.
    /// </summary>
    [Serializable]
    public class Message : Serializable
    {
        private long id;
        protected MessageType type;
        private short identifier;
        protected DateTime time;
        protected Unknown data;
        protected UserBase user;

        public Message()
        {
        }

        public Message(MessageType type, short identifier, DateTime time, Unknown data, UserBase user)
        {
            this.type = type;
            this.identifier = identifier;
            this.time = time;
            this.data = data;
            this.user = user;
        }

        /// <summary>
        /// Gets the message ID the server gave it; 0 for a message built on this side.
        /// </summary>
        public long ID
        {
            get { return id; }
        }

        public MessageType Type
        {
            get { return type; }
        }

        public short Identifier
        {
            get { return identifier; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public Unknown Data
        {
            get { return data; }
        }

        public UserBase User
        {
            get { return user; }
            set { user = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            builder.Write("type", type);
            builder.Write("identifier", identifier);
            builder.Write("time", time);
            builder.Write("data", data);
            builder.Write("user", user);
        }

        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt64("id");
            type = (MessageType)parser.ReadEnum(typeof(MessageType), "type");
            identifier = parser.ReadInt16("identifier");
            time = parser.ReadDateTime("time");
            data = parser.ReadUnknown("data");
            user = parser.Read<UserBase>("user");
        }
    }
}
