	/// <summary>
	/// While in MatchStartingState, this event is used to decide to go to MatchmakingState or MatchState.
	/// Used when it is decided if the match can start after MatchStarting state was entered and IsStartingConditionMet == true.
	/// </summary>
	public class MatchStartingCancelEvent : AbstractEvent
	{
		public MatchStartingCancelEvent ()
		{
		}
	}
