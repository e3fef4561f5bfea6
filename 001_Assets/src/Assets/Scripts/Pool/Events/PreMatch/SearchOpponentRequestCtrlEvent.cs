using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Plugins.Social;

namespace Assets.Scripts.Pool.Events.PreMatch
{
    /// <summary>
    ///     A request to search for a new opponent.
    ///     This could mean different things in different contexts: if the player is paying for the bet,
    ///     matchmaking on the server would be performed; alternatively, the player could play against a robot etc.
    /// </summary>
    internal class SearchOpponentRequestCtrlEvent : AbstractControllerEvent
    {
        /// <summary>
        /// The stage the search is for; its bet decides how the opponent is found.
        /// </summary>
        public Stage Stage;
        /// <summary>
        /// Friend invitation details; this is null when searching without an invite.
        /// </summary>
        public PlatformFriendInviteArgs Invitation;

        public SearchOpponentRequestCtrlEvent(Stage stage, PlatformFriendInviteArgs invitation)
        {
            Stage = stage;
            Invitation = invitation;
        }
    }
}
