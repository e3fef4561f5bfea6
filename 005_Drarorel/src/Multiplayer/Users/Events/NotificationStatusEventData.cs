namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Serialization;
    using Drarorel.Principal;

    using System;

    /// <summary>
    /// Класс NotificationStatusEventData.
    /// </summary>
    [Serializable]
    public sealed class NotificationStatusEventData : Serializable, IEventData
    {
        //
        // Constructors/Destructors
        //
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationStatusEventData" />class.
        /// </summary>
        public NotificationStatusEventData()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NotificationStatusEventData" />.
        /// </summary>
        /// <param name="time">The update time.</param>
        /// <param name="eventToken">The event token.</param>
        /// <param name="statusType">The status type.</param>
        /// <param name="message">The message.</param>
        public NotificationStatusEventData(DateTime time, string eventToken, NotificationStatusType statusType, string message)
        {
            // Status update for a notification, matched to the notification by its token.
            this.time = time;
            this.eventToken = eventToken;
            this.statusType = statusType;
            this.message = message;
        }

        #endregion

        //
        // Fields
        //

        private DateTime time;
        private string eventToken;
        private NotificationStatusType statusType;
        private string message;

        //
        // Properties
        //

        /// <summary>
        /// Получить время обновления статуса.
        /// </summary>
        public DateTime Time
        {   
            get
            {   
                return time;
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
        /// Получить тип статуса нотификации.
        /// </summary>
        public NotificationStatusType StatusType
        {   
            get
            {   
                return statusType;
            }
        }

        /// <summary>
        /// Получить сообщение.
        /// </summary>
        public string Message
        {   
            get
            {   
                return message;
            }
        }

        //
        // Implemenation of interfrace
        //
        #region Server-side implementation of ISerializable
        public override void Serialize(Builder builder)
        {
            builder.Param_Add("s_b", true);

            builder.Write("time", this.time);
            builder.Write("token", this.eventToken);
            // The status type is written under "status", and Deserialize reads the same key.
            builder.Write("status", this.statusType);
            builder.Write("message", this.message);
        }

        public override void Deserialize(Parser parser)
        {
            this.time = parser.ReadDateTime("time");
            this.eventToken = parser.ReadString("token", false);
            this.statusType = (NotificationStatusType)parser.ReadEnum(typeof(NotificationStatusType), "status");
            this.message = parser.ReadString("message", false);
        }

        #endregion
    }
}
