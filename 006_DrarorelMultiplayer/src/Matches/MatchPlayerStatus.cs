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

		FAILED_TO_RECONNECT,

		// Other names the game uses for the statuses above.
		Winner = Won,

		GIVE_UP = GaveUp,

		Quitted = GaveUp,

		LeftEarly = GaveUp,

		DROPPED = Disconnected,

		DISCONNECTED = Disconnected,

		/// <summary>
		/// A player still in the room when the match ends: the winner (a CONNECTED player is the winner, PrmMatchEndCmd)
		/// and the loser of a match played to its end; only between such players is a rematch asked (AfterMatchStateCtrl).
		/// </summary>
		Connected = Won,

		Connecting = Lost,

		CONNECTED = Connected,

	}

}
