using Assets.Scripts.Pool.Events;

	/// <summary>
	/// End current match
	/// </summary>
	public class MatchEndEvent : AbstractEvent
	{
		public MatchEndEvent()
		{
		}
	}
