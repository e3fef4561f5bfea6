namespace Drarorel.Multiplayer.Events
{
	/// <summary>
	/// Numeric event type IDs of the pool game's own server events, registered by the game context
	/// beside the framework's EventType IDs (1 to 99); the values are part of the wire protocol.
	/// </summary>
	public static class EventIdentifier
	{
		public const short UserStatsChange = 100;
		public const short XPChange = 101;
		public const short FreeCoinsStateChange = 102;
		public const short AttractivityChange = 103;
		public const short StarsChange = 104;
		public const short UserProductChange = 105;
		public const short OfferScreenTriggered = 106;
		public const short NewUserProduct = 107;
	}
}
