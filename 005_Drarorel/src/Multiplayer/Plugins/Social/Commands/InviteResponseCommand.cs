namespace Drarorel.Multiplayer.Plugins.Social.Commands
{
    using Drarorel.Collections;
    using Drarorel.Serialization;


    /// <summary>
    /// Класс команды ответа на инвайт.
    /// </summary>
    public class InviteResponseCommand : SocialPluginCommand
    {
        //
        // Enums
        //

        public enum InviteResponseType
        {
            /// <summary>
            /// The order of these values sets their numbers: Accept is 0 and
            /// Reject_AnotherInProgress is 3. Reordering changes what existing numbers mean.
            /// </summary>
            Accept,
            Reject,
            Accept_Wait,
            Reject_AnotherInProgress,
            Canceled,
            DeclinedInProgress,
            Response,

            // Other names the game uses for the responses above.
            Accepted = Accept,
            Rejected = Reject,
            Decline = Reject,
            /// <summary>
            /// "Wait for me": accepted, once the invitee's own match has ended.
            /// </summary>
            Undecided = Accept_Wait,
            /// <summary>
            /// The reply to an invite that arrives while another one is in progress.
            /// </summary>
            Busy = Reject_AnotherInProgress
        }

        //
        // Constants
        //

        public const int IDENTIFIER = 452;

        //
        // Fields
        //

        private string invitationToken;
        /// <summary>
        /// The response data is optional and is read back as null when absent.
        /// </summary>
        private CustomTable invitationResponseData;
        private InviteResponseType responseType;

        //
        // Constructors/Destructors
        //

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="InviteResponseCommand" />.
        /// </summary>
        public InviteResponseCommand()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="InviteResponseCommand" />.
        /// </summary>
        public InviteResponseCommand(string invitationToken, InviteResponseType responseType, CustomTable invitationResponseData)
        {
            this.invitationToken = invitationToken;
            this.responseType = responseType;
            this.invitationResponseData = invitationResponseData;
        }

        //
        // Properties
        //

        /// <summary>
        /// Получить идентификатор токена инвайта.
        /// </summary>
        public string InvitationToken
        {   
            get
            {   
                return invitationToken;
            }
        }

        /// <summary>
        /// Получить данные ответа инвайта.
        /// </summary>
        public CustomTable InvitationResponseData
        {   
            get
            {   
                return invitationResponseData;
            }
        }

        /// <summary>
        /// Получить тип ответа инвайта.
        /// </summary>
        public InviteResponseType ResponseType
        {   
            get
            {   
                return responseType;
            }
        }

        #region Implementation of IBinary

        public override void Serialize(Builder builder)
        {
            builder.Write("invitationToken", invitationToken);
            builder.Write("responseType", responseType);
            builder.Write("invitationResponseData", invitationResponseData);
        }

        public override void Deserialize(Parser parser)
        {
            invitationToken = parser.ReadString("invitationToken", false);
            // The response type is read as an enum under "responseType", the same key Serialize
            // writes.
            responseType = (InviteResponseType)parser.ReadEnum(typeof(InviteResponseType), "responseType");
            invitationResponseData = parser.ReadTable("invitationResponseData", null);
        }

        #endregion
    }
}
