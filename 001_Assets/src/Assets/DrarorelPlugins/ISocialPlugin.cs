namespace Assets.DrarorelPlugins
{
    using System.Collections.Generic;
    using Drarorel.Collections;
    using Drarorel.Multiplayer.Plugins.Social;
    using Drarorel.Multiplayer.Plugins.Social.Commands;
    using Drarorel.Plugins;

    /// <summary>
    /// The social plugin ("plugins.social"): the player's friends and the friend invitations.
    /// </summary>
    public interface ISocialPlugin<TUserFriend> : IPlugin
    {
        /// <summary>
        /// The platform friends, ordered by the named sort ("plt2.lobby.v1" or any other name for
        /// the default order).
        /// </summary>
        List<TUserFriend> GetFriends(string sortOrder);

        /// <summary>
        /// Invites a friend to the game and returns the invitation token, or null when no handler
        /// is given.
        /// </summary>
        string InviteFriend(long userID, CustomTable invitationData, InvitationStatusUpdateDlg handler);

        bool CancelFriendInvite(string invitationToken);

        void RespondFriendInvite(string invitationToken, CustomTable invitationResponseData, InviteResponseCommand.InviteResponseType responseType);

        void ResetInvitation();
    }
}
