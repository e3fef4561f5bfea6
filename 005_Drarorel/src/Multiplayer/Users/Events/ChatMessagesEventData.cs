namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Collections;
    using Drarorel.Multiplayer.Chatting;
    using Drarorel.Principal;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    using System;

    /// <summary>
    /// Represents a chat sent event data
    /// </summary>
    [Serializable]
    public class ChatMessagesEventData : Serializable, IEventData
    {
        #region Fields

        /// <summary>
        /// Room identifier
        /// </summary>
        private string roomID;

        /// <summary>
        /// Messages
        /// </summary>
        [PresentField(typeof(Collection<Message>))]
        private Unknown messages;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatMessagesEventData"/> class.
        /// </summary>
        public ChatMessagesEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatMessagesEventData"/> class.
        /// </summary>
        /// <param name="roomID">The room ID.</param>
        /// <param name="messages">The message collection.</param>
        public ChatMessagesEventData(string roomID, Unknown messages)
        {
            // Chat messages for one room. The messages are kept untyped as Unknown.
            this.roomID = roomID;
            this.messages = messages;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the identifier of room.
        /// </summary>
        public string RoomID
        {
            // The attribute marks the field's real type as Collection<Message>, while the field
            // itself stays Unknown.
            get
            {
                return roomID;
            }
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        public Unknown Messages
        {
            get
            {
                return messages;
            }
        }

        #endregion

        #region Implementation of ISerializable

        /// <summary>
        /// Serialize object to the builder
        /// </summary>
        /// <param name="builder">The builder that serializes object.</param>
        public override void Serialize(Builder builder)
        {
            builder.Write("roomID", roomID);
            builder.Write("messages", messages);
        }

        /// <summary>
        /// Deserialize object from the parser
        /// </summary>
        /// <param name="parser">The parser that deserializes object.</param>
        public override void Deserialize(Parser parser)
        {
            roomID = parser.ReadString("roomID", false);
            // The messages are read back untyped, and the caller converts them to the type it
            // expects.
            messages = parser.ReadUnknown("messages");
        }
        #endregion
    }
}
