namespace Drarorel.Multiplayer.DailyChallenges
{
	/// <summary>
	/// Event type IDs of the daily challenges, following the game's EventIdentifier range.
	/// </summary>
	public static class DailyChallengesEventIdentifier
	{
		/// <summary>
		/// The daily challenge progress (DailyChallengeProgress) changed.
		/// </summary>
		public const short DailyChallengeUpdateMsgr = 110;
	}
}
