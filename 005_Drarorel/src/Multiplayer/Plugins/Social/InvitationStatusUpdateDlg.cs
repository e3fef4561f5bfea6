/*
 * Callback type that receives the arguments of a platform friend invitation status update.
 */
namespace Drarorel.Multiplayer.Plugins.Social {
	public delegate void InvitationStatusUpdateDlg(PlatformFriendInviteArgs args);
}
