namespace Drarorel.Multiplayer.Plugins.Social.Commands
{
    using Drarorel.Serialization;


    /// <summary>
    /// Класс команды отмены инвайта.
    /// </summary>
    public class InviteCancelCommand : SocialPluginCommand
    {
        /// <summary>
        /// The same value as NotificationEventType.SOCIAL_PLUGIN_INVITE_CANCEL.
        /// </summary>
        public const int IDENTIFIER = 451;

        //
        // Fields
        //

        private string invitationToken;

        //
        // Constructors/Destructors
        //

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="InviteCancelCommand" />.
        /// </summary>
        public InviteCancelCommand()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="InviteCancelCommand" />.
        /// </summary>
        public InviteCancelCommand(string invitationToken)
        {
            // The token picks out which invite is being cancelled.
            this.invitationToken = invitationToken;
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

        #region Implementation of IBinary

        public override void Serialize(Builder builder)
        {
            builder.Write("invitationToken", invitationToken);
        }

        public override void Deserialize(Parser parser)
        {
            // Only the token is carried, under the key "invitationToken".
            invitationToken = parser.ReadString("invitationToken", false);
        }

        #endregion
    }
}
