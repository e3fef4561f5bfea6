/*
 * Finds safety kicks, in which the cue ball only has to reach a ball off one cushion rather than
 * pot it. For each ball and each of the four cushions, GetShot aims at the ball's centre mirrored
 * for that cushion. It requires a cushion hit and a clear path to the rebound point, and casts the
 * reflected ray to check that the first ball it meets is the target. It then confirms the target
 * with the collision predictor. Every passing shot is added without comparing ratings, so one ball
 * can give up to four.
 */
using UnityEngine;
using System.Collections.Generic;

public class KickSaveAIShotCalculator : BaseAIShotCalculator
{
	public KickSaveAIShotCalculator () : base()
	{
		
	}
	
	public override List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		base.ComputeShot (balls, pockets, cue);
		
		List<AIShot> r = new List<AIShot> ();
		
		for (int j = 0; j < balls.Count; j++) {
			GameObject ball = balls [j];
			AIShot t = GetShot (ball,  CushionPosition.Top);
			if (t != null) {
				r.Add(t);
			}

			t = GetShot (ball,  CushionPosition.Bottom);
			if (t != null) {
				r.Add(t);
			}

			t = GetShot (ball,  CushionPosition.Left);
			if (t != null) {
				r.Add(t);
			}

			t = GetShot (ball,  CushionPosition.Right);
			if (t != null) {
				r.Add(t);
			}
		}

		return r;
	}
	
	private AIShot GetShot (GameObject ball,  CushionPosition cp)
	{
		Vector3 ballPosition = ball.transform.position;
		MirroredBallData mirrored = PhysicsHelper.GetMirroredBallPosition (ballPosition, cp);
		Vector3 initialDir = PhysicsHelper.GetDirection (cue.transform.position, mirrored.position);
		RayCastHitData hitWithCushion = PhysicsHelper.GetClosestHitWithCushion (cue.transform.position, initialDir);
		if (!hitWithCushion.isHit) {
			return null;
		}
		
		CushionDirectionsData cushionDirs = PhysicsHelper.GetDirectionsAfterCushionCollision (hitWithCushion.hit, initialDir);
		
		if (!PhysicsHelper.IsNormalFromCushion (hitWithCushion.hit.normal)) {
			return null;
		}
		
		if (mirrored.position == Vector3.zero) {
			return null;
		}

		if (!PhysicsHelper.HasCleanWayToPoint (cue, cushionDirs.cueHitPosition)) {
			return null;
		}

		// The ray starts at the rebound point along the reflected direction, and its first ball
		// hit must be the target itself.
		RayCastHitData hitWithBall = PhysicsHelper.GetClosestBallHit(cushionDirs.cueHitPosition, cushionDirs.reflectedRay.direction);
		if (hitWithBall.hit.transform!=ball.transform)
		{
			return null;
		}
		
		AIShot r = new AIShot ();
		r.expectedType = ShotType.None;
		r.direction = PhysicsHelper.GetDirection (cue.transform.position, cushionDirs.cueHitPosition);
		r.force = 5f;
		// Fixed force and a tiny rating: 0.001 sits above the hopeless shot's 0.0001 and below the
		// direct safety's 0.002.
		r.rating = 0.001f;

		CollisionsHelper.PrecomputeCollisions (r.direction, cue, new Vector2 (0, 0), false);
		CollisionPrediction c = CollisionsHelper.GetLastPrediction ();
		if (c == null) {
			return null;
		}
		if (c.collider1InstanceID != ball.GetComponent<Collider> ().GetInstanceID () && c.collider2InstanceID != ball.GetComponent<Collider> ().GetInstanceID ())
			return null;
		return r;
	}
}
