/*
 * Event carrying the game type used for ball placement.
 */
using Drarorel.Multiplayer.Game;

public class DisplaceBallsEvent : AbstractEvent
{
	public GameType placementID;
	
	public DisplaceBallsEvent(GameType placementID)
	{
		this.placementID = placementID;
	}
}
