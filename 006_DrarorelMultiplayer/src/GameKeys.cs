/*
 * Adds the inviteToken and forceBot string keys to those BaseKeys defines.
 */
namespace Drarorel.Multiplayer
{
    public class GameKeys : BaseKeys
    {
        public const string InviteToken = "inviteToken";
        public const string ForceBot = "forceBot";
    }
}
