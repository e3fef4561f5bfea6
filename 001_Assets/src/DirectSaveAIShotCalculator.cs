using UnityEngine;
using System.Collections.Generic;

public class DirectSaveAIShotCalculator : BaseAIShotCalculator
{
	public DirectSaveAIShotCalculator () : base()
	{

	}
	
	public override List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		base.ComputeShot (balls, pockets, cue);
		
		List<AIShot> r = new List<AIShot> ();
		// we have to one-by-one find all of the blocking balls and aim to them - collision between opponent's ball is impossible 
		for (int i=0;i<balls.Count;i++)
		{
			GameObject ball = balls [i];
			// check whether we can shot this ball directly 
			RayCastHitData raycastData = PhysicsHelper.GetClosestBallHit (cue.transform.position, ball.transform.position - cue.transform.position);
			// Only a ball that is the first thing hit on the straight line from the cue ball
			// yields a shot.
			if (raycastData.hit.transform != ball.transform) {
				continue;			
			}
			AIShot t = new AIShot ();
			t.expectedType = ShotType.None;
			t.direction = PhysicsHelper.GetDirection (cue.transform.position, ball.transform.position);
			t.force = 3f;
			// The fixed 0.002 sits above KickSave's 0.001 and Hopeless's 0.0001.
			t.rating = 0.002f;
			r.Add(t);
		}

		return r;
	}
}
