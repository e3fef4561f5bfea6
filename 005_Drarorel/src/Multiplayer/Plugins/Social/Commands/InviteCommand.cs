/*
 * Carries a social invite as a notification payload: the sender's user id, a token that names the
 * invite, and an optional free-form table, all written and read under fixed keys.
 */
namespace Drarorel.Multiplayer.Plugins.Social.Commands
{
    using Drarorel.Collections;
    using Drarorel.Serialization;


    /// <summary>
    /// Класс команды инвайта.
    /// </summary>
    public class InviteCommand : SocialPluginCommand
    {
        /// <summary>
        /// Same value as NotificationEventType.SOCIAL_PLUGIN_INVITE, so the command and the
        /// notification type agree on 450.
        /// </summary>
        public const int IDENTIFIER = 450;

        //
        // Fields
        //

        private long originUser;
        private string invitationToken;
        private CustomTable invitationData;

        //
        // Constructors/Destructors
        //

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="InviteCommand" />.
        /// </summary>
        public InviteCommand()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="InviteCommand" />.
        /// </summary>
        public InviteCommand(long originUser, string invitationToken, CustomTable invitationData)
        {
            this.originUser = originUser;
            this.invitationToken = invitationToken;
            this.invitationData = invitationData;
        }

        //
        // Properties
        //

		public long OriginUser
		{
			get
            {
                return originUser;
            }
		}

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
        /// Получить данные инвайта.
        /// </summary>
        public CustomTable InvitationData
        {
            get
            {
                return invitationData;
            }
        }

        #region Implementation of IBinary

        /// <summary>
        /// The keys written here are the keys Deserialize reads back, so a key renamed on one side
        /// must be renamed on the other.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            builder.Write("originUser", this.originUser);
            builder.Write("invitationToken", invitationToken);
            builder.Write("invitationData", invitationData);
        }

        public override void Deserialize(Parser parser)
        {
            // originUser is read with no fallback, while invitationData falls back to null when
            // its key is absent. Values taken from the parser replace whatever the constructor
            // set.
            this.originUser = parser.ReadInt64("originUser");
            invitationToken = parser.ReadString("invitationToken", false);
            invitationData = parser.ReadTable("invitationData", null);
        }

        #endregion
    }
}
