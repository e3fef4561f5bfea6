/*
 * Thirteen pre-match states in declared order; EnteredClouds is zero and the default, and
 * LeftClouds comes last.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.PreMatchState
{
	public enum PreMatchState
	{
		EnteredClouds,
		OpponentChoosing,
		FriendRespondWaiting,
		FriendRespondWaitingCanExit,
		LobbyPvPEntered,
		LobbyPvEEntered,
		LobbyPvPEnteredCanExit,
		LobbyWithFriendEntered,
		RoomJoined,
		MatchStarted,
		OpponentConnected,
		HandShakeDone,
		LeftClouds
	}
}
