using Drarorel.Multiplayer.Matches;

/// <summary>
/// Sent when a list of players' turn has started
/// </summary>
public class TurnStartedEvent
{
	public MatchPlayer currentPlayer;
	/// <summary>
	/// Time value handed over with the turn start, as a float.
	/// </summary>
	public float lastTurnTime;
	
	public TurnStartedEvent(MatchPlayer currentPlayer, float lastTurnTime)
	{
		this.currentPlayer = currentPlayer;
		this.lastTurnTime = lastTurnTime;
	}
}
