namespace Drarorel.Multiplayer.Runtime.Events.Notifications
{
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    using System;

    /// <summary>
    /// Класс состояния отправки нотификации.
    /// </summary>
    public class NotificationEventState
    {
        //
        // Fields
        //

        private short identifier;
        /// <summary>
        /// Holds the delivery state of a notification: its type identifier, when it was created,
        /// its token, and whether the recipient was online. It is not serialized by itself.
        /// </summary>
        private DateTime createTime;
        private string eventToken;
        private bool userOnline;

        //
        // Constructors/Destructors
        //

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NotificationEventState" />.
        /// </summary>
        public NotificationEventState()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NotificationEventState" />.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="createTime">The create time.</param>
        /// <param name="eventToken">The event token.</param>
        /// <param name="userOnline">The user online.</param>
        public NotificationEventState(short identifier, DateTime createTime, string eventToken, bool userOnline)
        {
            // All four values are fixed at construction, and the properties below only read them.
            this.identifier = identifier;
            this.createTime = createTime;
            this.eventToken = eventToken;
            this.userOnline = userOnline;
        }

        //
        // Properties
        //

        /// <summary>
        /// Получить тип нотификации.
        /// </summary>
        public short Identifier
        {
            get
            {
                return this.identifier;
            }
        }

        /// <summary>
        /// Получить время создания нотификации.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return this.createTime;
            }
        }

        /// <summary>
        /// Получить токен нотификации.
        /// </summary>
        public string EventToken
        {
            get
            {
                return this.eventToken;
            }
        }

        /// <summary>
        /// Получить флаг того, что получатель был в сети.
        /// </summary>
        public bool UserOnline
        {   
            get
            {
                return this.userOnline;
            }
        }
    }
}
