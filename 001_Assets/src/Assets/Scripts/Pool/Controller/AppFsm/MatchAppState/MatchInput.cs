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
		Player,
		EnterInput,
		Shoot,
		Shootable,
		NormalRules
	}
}
