using Drarorel.Multiplayer.Matches;

	/// <summary>
	/// Common event for all target types (e.g. IServices, IControllers) that starts the given match.
	/// </summary>
	public class MatchStartEvent : AbstractEvent
	{
		/// <summary>
		/// Fully qualified because this namespace also has a Match folder.
		/// </summary>
		public Drarorel.Multiplayer.Matches.Match Match;

		public MatchStartEvent (Drarorel.Multiplayer.Matches.Match match)
		{
			this.Match = match;
		}
	}
