/*
 * Event that carries the MatchPlayer current at the time the event is built.
 */
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;

public class BallsStoppedMovingEvent : AbstractEvent
{
	public MatchPlayer currentPlayer;
	public BallsStoppedMovingEvent(MatchPlayer currentPlayer)
	{
		this.currentPlayer = currentPlayer;
	}
}
