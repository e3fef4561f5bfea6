/*
 * Eleven friend-invite message kinds; None is declared first, so it is the zero default.
 */
namespace Assets.Scripts.Pool.Service.DrarorelPlatform
{
	public enum FriendInviteMessageType
	{
		None,
		InviteCanceledBySender,
		InviteCanceledByInvitee,
		InvitePosponedReconfirmation,
		AlreadyInvited,
		Invited,
		StartMatch,
		Sending,
		InviteWaitForReconfirmation,
		Rejected,
		Error
	}
}
