namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
	/// <summary>
	/// States of the match sub-machine (MatchFsm). A match starts in TurnEnded.
	/// </summary>
	public enum MatchState
	{
		TurnEnded,
		TurnStartInited,
		PlayerTurnStarted,
		PlayerTurnTimeOuted,
		PlayerShotStarted,
		PlayerShot,
		OpponentTurnStarted,
		OpponentShotStarted,
		OpponentShot,
		GaveUp,
		MatchEnd,
		/// <summary>
		/// The owner's turn, under the name the ball-in-hand and match-end processors read.
		/// </summary>
		PlayerTurn = PlayerTurnStarted,
		Playing = MatchEnd + 1
	}
}
