/*
 * Event that carries the current MatchPlayer and a distance. The constructor leaves maxVelocity
 * unset, so it stays 0 unless assigned afterwards.
 */
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.Matches;
using UnityEngine;

public class CueShotAnimationFinishedEvent : AbstractEvent
{
	public MatchPlayer currentPlayer;
	public float distance;
	public float maxVelocity;
	public CueShotAnimationFinishedEvent(MatchPlayer currentPlayer, float distance)
	{
        this.currentPlayer = currentPlayer;
		this.distance = distance;
	}
}
