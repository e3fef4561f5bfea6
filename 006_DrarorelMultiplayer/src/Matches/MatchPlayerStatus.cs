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

		/// <summary>
		/// The player did nothing in the match (never took a turn).
		/// </summary>
		NoAction,

		/// <summary>
		/// The player lost on time.
		/// </summary>
		TIMEOUT,

		Connecting,

		Connected,

		FAILED_TO_RECONNECT,

		// Other names the game uses for the statuses above.
		Winner = Won,

		GIVE_UP = GaveUp,

		Quitted = GaveUp,

		LeftEarly = GaveUp,

		DROPPED = Disconnected,

		DISCONNECTED = Disconnected,

		CONNECTED = Connected,

	}

}
