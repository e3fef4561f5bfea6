namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
	/// <summary>
	/// Inputs to the match sub-machine (MatchFsm).
	/// </summary>
	public enum MatchImpulse
	{
		TurnStartEvent,
		TurnStartConfirmEvent,
		ShotSend,
		PhxComputed,
		ShotStartEvent,
		ShotResultEvent,
		TimeOut,
		MatchEnd,
		Disconnect,
		GaveUp
	}
}
