namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
	/// <summary>
	/// Who may act on the table right now, sent with MatchInputChangedEvent. None while nobody may.
	/// </summary>
	public enum MatchInput
	{
		None,
		Owner,
		Opponent,

		// Other names the views use for the owner's input: the local player may place the cue
		// ball, aim and shoot.
		Player = Owner,
		EnterInput = Owner,
		Shoot = Owner,
		Shootable = Owner,
		NormalRules = Owner
	}
}
