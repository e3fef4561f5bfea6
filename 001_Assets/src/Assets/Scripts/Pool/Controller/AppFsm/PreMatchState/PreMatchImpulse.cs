/*
 * Names the twelve impulses fed to the pre-match state machine; TimedAction is zero, so it is the
 * default.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.PreMatchState
{
	public enum PreMatchImpulse
	{
		TimedAction,
		ConnectEvent,
		EnteringAnimationDone,
		HandshakeDoneEvent,
		MatchStartedEvent,
		RoomJoinedEvent,
		SearchOpponentRequestEvent,
		InviteFriendRequestEvent,
		CancelInviteRequestEvent,
		CancelInviteEvent,
		LobbyLeftEvent,
		MatchCanceled
	}
}
