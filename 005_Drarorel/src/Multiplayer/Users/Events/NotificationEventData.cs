/*
 * Carries one notification sent to a user: its message type, a numeric identifier, a time, a
 * payload and the sender, plus from V040300 on a token and an online flag for the recipient.
 * Serialize and Deserialize choose fields by the stream version. On reading, the payload is built
 * by NotificationEventDataProvider from the identifier read just before it.
 */
namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Serialization;
    using Drarorel.Utilities;
    using Drarorel.Principal;
    using Drarorel.Collections;
    using Drarorel.Multiplayer.Rooms.Runtime;

    using System;

    [Serializable]
    public sealed class NotificationEventData : Serializable, IEventData
    {
        /// <summary>
        /// Both constructors set this to MessageType.Notification; only Deserialize can store
        /// another value.
        /// </summary>
        [Description("Message type. Defined only default types. Can be contains client defined types.")]
        protected MessageType type;
        /// <summary>
        /// Passed with the parser to NotificationEventDataProvider.Parse when the payload is read,
        /// for example 450 for NotificationEventType.SOCIAL_PLUGIN_INVITE.
        /// </summary>
        private short identifier;

        protected DateTime time;
        protected ISerializable data;

        protected UserBase user;

        #region MessageNotificationEvent

        /// <summary>
        /// Left as null and false by the four-argument constructor and by reads of streams older
        /// than V040300.
        /// </summary>
        protected string eventToken;
        protected bool userOnline;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationEventData"/> class.
        /// </summary>
        public NotificationEventData()
        {
        }

        public NotificationEventData(short identifier, DateTime time, ISerializable data, UserBase user)
        {
            type = MessageType.Notification;
            this.identifier = identifier;
            this.time = time;
            this.data = data;
            this.user = user;
        }

        public NotificationEventData(short identifier, DateTime time, ISerializable data, UserBase user, string eventToken, bool userOnline)
        {
            type = MessageType.Notification;
            this.identifier = identifier;
            this.time = time;
            this.data = data;
            this.user = user;

            this.eventToken = eventToken;
            this.userOnline = userOnline;
        }

        #region Public properties

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public MessageType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Gets the message identifier.
        /// </summary>
        public short Identifier
        {
            get
            {
                return identifier;
            }
        }

        /// <summary>
        /// Gets the message time.
        /// </summary>
        public DateTime Time
        {
            get
            {
                return time;
            }
        }

        /// <summary>
        /// Gets the message data.
        /// </summary>
        public ISerializable Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Gets the message sender.
        /// </summary>
        public UserBase User
        {
            get
            {
                return user;
            }
            // User is the only settable property, so the sender can be replaced after construction
            // or reading; Serialize writes it through this property.
            set
            {
                user = value;
            }
        }

        /// <summary>
        /// Получить токен нотификации.
        /// </summary>
        public string EventToken
        {   
            get
            {   
                return eventToken;
            }
        }

        /// <summary>
        /// Получить флаг того, что получатель был в сети.
        /// </summary>
        public bool UserOnline
        {   
            get
            {   
                return userOnline;
            }
        }

        #endregion

        #endregion

        #region Server-side implementation of Serializable

        public override void Serialize(Builder builder)
        {
            // Sets the builder parameter "s_b" before any field is written, in both version
            // branches.
            builder.Param_Add("s_b", true);

            // Streams at V040300 or later add "token" and "userOnline" after the six shared
            // fields; older streams stop at "user".
            if(builder.Version >= VersionInfo.V040300)
            {
                // The id written is always 0.
                builder.Write("id", 0);
                builder.Write("type", this.type);
                builder.Write("identifier", this.identifier);
                builder.Write("time", this.time);
                builder.Write("data", this.data);
                builder.Write("user", this.User);
                builder.Write("token", this.eventToken);
                builder.Write("userOnline", this.userOnline);
            }
            else
            {
                builder.Write("id", 0);
                builder.Write("type", this.type);
                builder.Write("identifier", this.identifier);
                builder.Write("time", this.time);
                builder.Write("data", this.data);
                builder.Write("user", this.User);
            }
        }

        public override void Deserialize(Parser parser)
        {
            // Read before the version check, because both branches of Serialize write it first;
            // its value is discarded.
            parser.ReadInt64("id");

            if(parser.Version >= VersionInfo.V040300)
            {
                this.type = (MessageType)parser.ReadEnum(typeof(MessageType), "type");
                this.identifier = parser.ReadInt16("identifier");
                this.time = parser.ReadDateTime("time");
                // The identifier must already be read, because the provider receives it together
                // with the parser. The as cast yields null when the parsed object is not
                // ISerializable.
                this.data = NotificationEventDataProvider.Parse(this.identifier, parser) as ISerializable;
                this.user = parser.Read<UserBase>("user");
                this.eventToken = parser.ReadString("token", false);
                this.userOnline = parser.ReadBoolean("userOnline");
            }
            else
            {
                // With an older stream, eventToken and userOnline are not read and keep their
                // current values, which are null and false on a new instance.
                this.type = (MessageType)parser.ReadEnum(typeof(MessageType), "type");
                this.identifier = parser.ReadInt16("identifier");
                this.time = parser.ReadDateTime("time");
                this.data = NotificationEventDataProvider.Parse(this.identifier, parser) as ISerializable;
                this.user = parser.Read<UserBase>("user");
            }
        }

        #endregion
    }
}
