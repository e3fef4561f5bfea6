namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Principal;
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// Класс данных события освобождения сессии.
    /// </summary>
    [Serializable]
    public sealed class SessionReleasedEventData : Serializable, IEventData
    {
        // Fields
        private string sessionID;
        private SessionReleasedMode type;
        private PlatformType platform;
        private string domain;

        public SessionReleasedEventData()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="SessionReleasedEventData" />.
        /// </summary>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="type">Session released mode.</param>
        public SessionReleasedEventData(string sessionID, SessionReleasedMode type, PlatformType platform, string domain)
        {
            // The platform and domain parameters have no documentation entries above.
            this.sessionID = sessionID;
            this.type = type;
            this.platform = platform;
            this.domain = domain;
        }

        /// <summary>
        /// Получает/устанавливает идентификатор сессии.
        /// </summary>
        public string SessionID
        {
            get
            {   
                return sessionID;
            }
            set
            {   
                sessionID = value;
            }
        }

        /// <summary>
        /// Получает режим освобождения сессии.
        /// </summary>
        public SessionReleasedMode Type
        {   
            get
            {   
                return type;
            }
            set
            {   
                type = value;
            }
        }

        /// <summary>
        /// Получает/установливает тип платформы.
        /// </summary>
        public PlatformType Platform
        {   
            get
            {   
                return platform;
            }
            set
            {   
                platform = value;
            }
        }

        /// <summary>
        /// Gets/Sets the domian.
        /// </summary>
        public string Domain
        {
            get
            {
                return domain;
            }
            set
            {
                domain = value;
            }
        }

        #region Implementation of ISerializable

        /// <summary>
        /// Serialize object to the builder
        /// </summary>
        /// <param name="builder">The builder that serializes object.</param>
        public override void Serialize(Builder builder)
        {
            builder.Write("sessionID", this.sessionID);
            // The release mode is written under "type" and read back as an enum.
            builder.Write("type", this.type);
            builder.Write("platform", this.platform);
            builder.Write("domain", this.domain);
        }

        /// <summary>
        /// Deserialize object from the parser
        /// </summary>
        /// <param name="parser">The parser that deserializes object.</param>
        public override void Deserialize(Parser parser)
        {
            this.sessionID = parser.ReadString("sessionID", false);
            this.type = (SessionReleasedMode)parser.ReadEnum(typeof(SessionReleasedMode), "type");
            this.platform = (PlatformType)parser.ReadEnum(typeof(PlatformType), "platform");
            this.domain = parser.ReadString("domain", false);
        }

        #endregion
    }
}
