/*
 * Defines which pre-match state changes are allowed. From the entry state the machine can go to
 * opponent choosing or to one of the lobby states, then on through room joining, opponent
 * connection, match start and handshake; a separate path covers the friend-invite wait and its
 * cancellation. The table holds (from, impulse, to) triples and the caller names the target, so
 * one impulse can permit several targets, as SearchOpponentRequestEvent does from EnteredClouds.
 * CancelInviteRequestEvent is allowed only from FriendRespondWaitingCanExit, which is reached by a
 * TimedAction.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.PreMatchState
{
	public class PreMatchFsm : SubFsm<PreMatchState, PreMatchImpulse>
	{
		public PreMatchFsm() : base(PreMatchState.EnteredClouds)
		{
        }

		protected override void DefineTransitions()
		{
			AddTransition(PreMatchState.EnteredClouds, PreMatchImpulse.SearchOpponentRequestEvent, PreMatchState.LobbyPvPEntered);
			AddTransition(PreMatchState.EnteredClouds, PreMatchImpulse.SearchOpponentRequestEvent, PreMatchState.LobbyPvEEntered);
			AddTransition(PreMatchState.EnteredClouds, PreMatchImpulse.SearchOpponentRequestEvent, PreMatchState.LobbyWithFriendEntered);
			AddTransition(PreMatchState.EnteredClouds, PreMatchImpulse.EnteringAnimationDone, PreMatchState.OpponentChoosing);
			
			AddTransition(PreMatchState.OpponentChoosing, PreMatchImpulse.SearchOpponentRequestEvent, PreMatchState.LobbyPvPEntered);
			AddTransition(PreMatchState.OpponentChoosing, PreMatchImpulse.SearchOpponentRequestEvent, PreMatchState.LobbyWithFriendEntered);
			AddTransition(PreMatchState.LobbyPvPEntered, PreMatchImpulse.TimedAction, PreMatchState.LobbyPvPEnteredCanExit);
			
			AddTransition(PreMatchState.LobbyPvPEntered, PreMatchImpulse.RoomJoinedEvent, PreMatchState.RoomJoined);
			AddTransition(PreMatchState.LobbyPvEEntered, PreMatchImpulse.RoomJoinedEvent, PreMatchState.RoomJoined);
			AddTransition(PreMatchState.LobbyPvPEnteredCanExit, PreMatchImpulse.RoomJoinedEvent, PreMatchState.RoomJoined);
			AddTransition(PreMatchState.LobbyWithFriendEntered, PreMatchImpulse.RoomJoinedEvent, PreMatchState.RoomJoined);
			
			AddTransition(PreMatchState.RoomJoined, PreMatchImpulse.ConnectEvent, PreMatchState.OpponentConnected);
			AddTransition(PreMatchState.OpponentConnected, PreMatchImpulse.MatchStartedEvent, PreMatchState.MatchStarted);
			// A joined room can go straight to MatchStarted without a separate ConnectEvent.
			AddTransition(PreMatchState.RoomJoined, PreMatchImpulse.MatchStartedEvent, PreMatchState.MatchStarted);
			AddTransition(PreMatchState.MatchStarted, PreMatchImpulse.HandshakeDoneEvent, PreMatchState.HandShakeDone);

			AddTransition(PreMatchState.OpponentChoosing, PreMatchImpulse.InviteFriendRequestEvent, PreMatchState.FriendRespondWaiting);
			AddTransition(PreMatchState.FriendRespondWaiting, PreMatchImpulse.TimedAction, PreMatchState.FriendRespondWaitingCanExit);
			AddTransition(PreMatchState.FriendRespondWaitingCanExit, PreMatchImpulse.CancelInviteRequestEvent, PreMatchState.OpponentChoosing);
			AddTransition(PreMatchState.FriendRespondWaiting, PreMatchImpulse.CancelInviteEvent, PreMatchState.OpponentChoosing);
			AddTransition(PreMatchState.FriendRespondWaitingCanExit, PreMatchImpulse.CancelInviteEvent, PreMatchState.OpponentChoosing);
			
			AddTransition(PreMatchState.FriendRespondWaiting, PreMatchImpulse.SearchOpponentRequestEvent, PreMatchState.LobbyWithFriendEntered);
			AddTransition(PreMatchState.FriendRespondWaitingCanExit, PreMatchImpulse.SearchOpponentRequestEvent, PreMatchState.LobbyWithFriendEntered);
			
			// Lobby leaving and match cancelling are accepted from every state, including the
			// target itself, so a repeated event is not rejected as unauthorized.
			AddAllStateTransition(PreMatchImpulse.LobbyLeftEvent, PreMatchState.LeftClouds);
			AddAllStateTransition(PreMatchImpulse.LobbyLeftEvent, PreMatchState.OpponentChoosing);
			AddAllStateTransition(PreMatchImpulse.MatchCanceled, PreMatchState.LobbyPvPEntered);
			AddAllStateTransition(PreMatchImpulse.MatchCanceled, PreMatchState.LobbyPvPEnteredCanExit);
		}

		/// <summary>
		/// Registers one triple per PreMatchState value, so any enum value gets the transition
		/// without edits here.
		/// </summary>
		private void AddAllStateTransition(PreMatchImpulse impulse, PreMatchState newState)
		{
			var states = System.Enum.GetValues(typeof(PreMatchState));
			foreach (PreMatchState oldState in states)
			{
				AddTransition(oldState, impulse, newState);
			}
		}
	}
}
