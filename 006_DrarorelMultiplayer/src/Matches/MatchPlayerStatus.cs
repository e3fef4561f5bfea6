namespace Drarorel.Multiplayer.Matches

{
	/// <summary>
	/// Final outcome for a player in a match; None is the default 0.
	/// </summary>
	public enum MatchPlayerStatus

	{

		None,

		Won,

		Lost,

		GaveUp,

		Draw,

		Disconnected,

	}

}
