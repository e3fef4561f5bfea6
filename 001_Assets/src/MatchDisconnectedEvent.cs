using Assets.Scripts.Pool.Events;

	/// <summary>
	/// Not in match anymore because we disconnected
	/// </summary>
	public class MatchDisconnectedEvent : AbstractEvent
	{
		public MatchDisconnectedEvent ()
		{
		}
	}
