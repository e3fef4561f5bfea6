using Assets.Scripts.Pool.Events;

	/// <summary>
	/// Common event for any MatchStarting event - e.g. when pickup/ballsDisposer occurs.
	/// Doesn't actually get triggered on finding a match.
	/// Use it when one wants a match to occur, but is not sure where it should take place
	/// Use MatchStartEvent in other cases.
	/// </summary>
	public class MatchStartingEvent : AbstractEvent
	{
		/// <summary>
		/// Stage the match should be started on.
		/// </summary>
		public long StageID;

		public MatchStartingEvent (long stageID)
		{
			this.StageID = stageID;
		}
	}
