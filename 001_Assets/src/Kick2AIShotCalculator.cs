/*
 * Finds kick shots, in which the cue ball rebounds off one cushion before striking an object ball
 * into a pocket. For each ball, pocket and cushion, GetShot aims the cue ball at the ball's pot
 * contact point mirrored for that cushion. It requires a cushion hit, a cut angle from the rebound
 * point of at least BAD_ANGLE (130 here) and three clear paths, then runs the collision predictor
 * along the aim. ComputeShot adds a shot only if it beats every earlier rating.
 */
using UnityEngine;
using System.Collections.Generic;

public class Kick2AIShotCalculator : BaseAIShotCalculator
{
	private const float MIN_ANGLE = 105f; // 45+45+15
	private const float BAD_ANGLE = 130f; 
	
	public Kick2AIShotCalculator () : base()
	{
		
	}
	
	public override List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		base.ComputeShot (balls, pockets, cue);
		
		List<AIShot> r = new List<AIShot> ();

		float currrate = 0;
		
		for (int j = 0; j < balls.Count; j++) {
			for (int i = 0; i < pockets.Count; i++) {
				GameObject ball = balls [j];
				Vector3 pocket = pockets [i];
				AIShot t = GetShot (ball, pocket, CushionPosition.Top);
				if (t != null && t.rating > currrate) {
					r.Add(t);
					currrate = t.rating;
				}
				t = GetShot (ball, pocket, CushionPosition.Bottom);
				if (t != null && t.rating > currrate) {
					r.Add(t);
					currrate = t.rating;
				}
				t = GetShot (ball, pocket, CushionPosition.Left);
				if (t != null && t.rating > currrate) {
					r.Add(t);
					currrate = t.rating;
				}
				t = GetShot (ball, pocket, CushionPosition.Right);
				if (t != null && t.rating > currrate) {
					r.Add(t);
					currrate = t.rating;
				}
			}
		}

		return r;
	}

	private AIShot GetShot (GameObject ball, Vector3 pocket, CushionPosition initialDirCushion)
	{
		// This is the contact point on the object ball that would send it to the pocket, which the
		// cue ball must reach after the rebound.
		Vector3 ballHitToPocket = PhysicsHelper.GetBallHitPositionToPocket (ball, pocket);
		MirroredBallData mirrored = PhysicsHelper.GetMirroredBallPosition (ballHitToPocket, initialDirCushion);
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

		// The angle is taken from the rebound point, since the cue ball approaches the ball from
		// there rather than from where it sits.
		float cueBallAngle = PhysicsHelper.GetAngleBetweenHitAndPocket (cushionDirs.cueHitPosition, ballHitToPocket, pocket);
		if (cueBallAngle < BAD_ANGLE) {
			return null;
		}

		if (!PhysicsHelper.HasCleanWayToPoint (ball, pocket)) {
			return null;
		}

		if (!PhysicsHelper.HasCleanWayToPoint (cue, cushionDirs.cueHitPosition)) {
			return null;
		}

		if (!PhysicsHelper.HasCleanWayToPoint (cushionDirs.cueHitPosition, ballHitToPocket)) {
			return null;
		}

		AIShot r = new AIShot ();
		r.expectedType = ShotType.Kick;
		r.direction = PhysicsHelper.GetDirection (cue.transform.position, cushionDirs.cueHitPosition);
		// Only the object ball's path to the pocket counts toward distance.
		float distance = Vector3.Distance (ball.transform.position, pocket);
		r.force = GetForce (cueBallAngle, distance);
		r.rating = ComputeRating (cueBallAngle, distance);

		// The shot passes only if the predicted collision along r.direction involves the target
		// ball's collider, on either side. Having no prediction rejects it.
		CollisionsHelper.PrecomputeCollisions (r.direction, cue, new Vector2 (0, 0), false);
		CollisionPrediction c = CollisionsHelper.GetLastPrediction ();
		if (c == null) {
			return null;
		}
		if (c.collider1InstanceID != ball.GetComponent<Collider> ().GetInstanceID () && c.collider2InstanceID != ball.GetComponent<Collider> ().GetInstanceID ())
			return null;
		
		return r;
	}

	protected override float ComputeRating (float angle, float distance)
	{
		float angleCoeffincent = (angle - MIN_ANGLE) / 75f;
		float dangerCoeff = 1f;
		if (angle < BAD_ANGLE) {
			dangerCoeff = (angle - MIN_ANGLE) / 25f;
		}
		float distRate = Mathf.Clamp01 (1.5f / distance);
		// Example: angle 140 and distance 2 give 0.2 * 0.75 + 0.8 * (35 / 75), about 0.52.
		return 0.2f * distRate + 0.8f * angleCoeffincent * dangerCoeff;
	}

	protected override float GetForce (float angle, float distance)
	{
		float dangerCoeff = 1f;
		if (angle < BAD_ANGLE) {
			dangerCoeff += 2f * (1 - (angle - MIN_ANGLE) / 25f);
		}
		return 6f * dangerCoeff;
	}
}
