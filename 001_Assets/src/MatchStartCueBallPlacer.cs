/*
 * Cue-ball placer used at match start: it instantiates its own highlight from a prefab, keeps it
 * hidden, and sets the inherited cue-ball bounds' minimum x to 2.57.
 */
using Drarorel.Multiplayer.Users;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Utils.Time;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events;

public class MatchStartCueBallPlacer : ABallPlacer, IBallPlacer
{
	public MatchStartCueBallPlacer(List<GameObject> balls):
	base(balls)
	{
		highlight = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/BallPlacing/HighlightMatchStartBallPlacer"));
		highlight.SetActive(false);

		cueBallBounds.xMin = 2.57f;
	}
}
