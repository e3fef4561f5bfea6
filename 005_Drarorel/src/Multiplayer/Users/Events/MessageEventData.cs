namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Multiplayer.Chatting;
    using Drarorel.Principal;
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// Represents a message received event data
    /// </summary>
    [Serializable]
    public sealed class MessageEventData : Message, IEventData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageEventData"/> class.
        /// </summary>
        public MessageEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageEventData"/> class.
        /// </summary>
        /// <param name="type">Type of the message.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="time">Created time of message.</param>
        /// <param name="data">The data.</param>
        /// <param name="user">The user sender.</param>
        public MessageEventData(MessageType type, short identifier, DateTime time, Unknown data, UserBase user) : 
            base(type, identifier, time, data, user)
        {
        }
    }
}
