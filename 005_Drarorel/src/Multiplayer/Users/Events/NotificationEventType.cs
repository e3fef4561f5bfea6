/*
 * Holds the short notification identifiers; 450 and 451 equal the IDENTIFIER constants of
 * InviteCommand and InviteCancelCommand.
 */
namespace Drarorel.Multiplayer.Users.Events
{
    /// <summary>
    /// Класс NotificationEventType.
    /// </summary>
    public class NotificationEventType
    {
        public const short UNDEFINED = 0;

        public const short SOCIAL_PLUGIN_INVITE = 450;
        public const short SOCIAL_PLUGIN_INVITE_CANCEL = 451;
    }
}
