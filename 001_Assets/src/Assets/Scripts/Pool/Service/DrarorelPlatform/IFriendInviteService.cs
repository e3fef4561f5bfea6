/*
 * Contract to send, cancel, answer and reset friend invites; incoming invite args go to
 * InviteEventConsumer, InviteFriend returns a string, and a response names its invitation by a
 * string token.
 */
using Drarorel.Multiplayer.Plugins.Social;
using Drarorel.Multiplayer.Plugins.Social.Commands;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform
{
	public interface IFriendInviteService
	{
		void InviteEventConsumer(PlatformFriendInviteArgs args);

		string InviteFriend(long userID, short stageID);

		bool CancelFriendInvite();

		void RespondFriendInvite(string invitationToken, InviteResponseCommand.InviteResponseType responseType);

		void ResetInvitation();
	}
}
