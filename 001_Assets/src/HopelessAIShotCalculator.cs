/*
 * Last-resort shot: aims the cue ball straight at one randomly chosen ball with force 3 and rating
 * 0.0001, marked as a wrong-ball foul.
 */
using UnityEngine;
using System.Collections.Generic;

public class HopelessAIShotCalculator : BaseAIShotCalculator
{
	public HopelessAIShotCalculator () : base()
	{

	}

	public override List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		base.ComputeShot (balls, pockets, cue);

		List<AIShot> r = new List<AIShot> ();
		// random ball
		System.Random rnd = new System.Random ();
		// Next excludes its upper bound. On an empty list it yields 0, and balls[0] then throws.
		int ballIndex = rnd.Next (0, balls.Count);
		GameObject randomBall = balls [ballIndex];

		AIShot t = new AIShot ();
		t.expectedType = ShotType.FaulWrongBall;
		t.direction = PhysicsHelper.GetDirection (cue.transform.position, randomBall.transform.position);
		t.force = 3f;
		t.rating = 0.0001f;
		r.Add(t);

		return r;
	}
}
