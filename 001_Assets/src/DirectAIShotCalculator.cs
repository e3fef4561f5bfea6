/*
 * Finds direct pots, in which the cue ball strikes an object ball straight into a pocket. For each
 * ball and pocket, it takes the contact point that sends the ball to the pocket. It requires a cut
 * angle of at least MIN_ANGLE and clear paths from ball to pocket and from cue to contact. A shot
 * is added only when it beats all earlier ratings. Having no constants of its own, it uses the
 * base 105 and 115.
 */
using UnityEngine;
using System.Collections.Generic;

public class DirectAIShotCalculator : BaseAIShotCalculator
{
	public DirectAIShotCalculator () : base()
	{

	}

	public override List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		base.ComputeShot (balls, pockets, cue);
		List<AIShot> r = new List<AIShot> ();

		if (balls.Count == 1 && balls[0] == cue) // hit cue with blackball (case for 8-ball pool)
		{
			for (int i = 0; i < pockets.Count; i++) {
				Vector3 pocket = pockets [i];
				if (!PhysicsHelper.HasCleanWayToPoint (cue, pocket))
					continue;						
				AIShot t = new AIShot ();
				t.expectedType = ShotType.Ball;
				t.direction = PhysicsHelper.GetDirection (cue.transform.position, pocket);
				// The fixed angle 45 and distance 1 give force 4.5 * 15 = 67.5 and rating 0.4 +
				// 0.6 * (-0.8) * (-6) = 3.28. If no pocket is clear, the general search below
				// runs.
				float distance = 1f;
				t.force = GetForce (45f, distance);
				t.rating = ComputeRating (45f, distance);
				r.Add (t);
				return r;
			}
		}

		float currrate = 0;

		for (int j = 0; j < balls.Count; j++) {
			for (int i = 0; i < pockets.Count; i++) {

				GameObject ball = balls [j];
				Vector3 pocket = pockets [i];
				Vector3 hitPosition = PhysicsHelper.GetBallHitPositionToPocket (ball, pocket);
				float angle = PhysicsHelper.GetAngleBetweenHitAndPocket (cue, hitPosition, pocket);

				if (angle < MIN_ANGLE)
					continue;
				if (!PhysicsHelper.HasCleanWayToPoint (ball, pocket)) {
					continue;
				}
				if (!PhysicsHelper.HasCleanWayToPoint (cue, hitPosition))
					continue;
				AIShot t = new AIShot ();
				t.expectedType = ShotType.Ball;
				t.direction = PhysicsHelper.GetDirection (cue.transform.position, hitPosition);
				float distance = Vector3.Distance (ball.transform.position, pocket);
				t.force = GetForce (angle, distance);
				t.rating = ComputeRating (angle, distance);
				if (t.rating > currrate) {
					r.Add (t);
					currrate = t.rating;
				}
			}
		}

		return r;
	}

	protected override float ComputeRating (float angle, float distance)
	{
		float angleCoeffincent = (angle - MIN_ANGLE) / 75f;
		float dangerCoeff = 1f;
		if (angle < BAD_ANGLE) {
			// Example: angle 110 and distance 3 give 0.4 * 0.5 + 0.6 * (5 / 75) * 0.5 = 0.22.
			dangerCoeff = (angle - MIN_ANGLE) / 10f;
		}
		float distRate = Mathf.Clamp01 (1.5f / distance);
		return 0.4f * distRate + 0.6f * angleCoeffincent * dangerCoeff;
	}

	protected override float GetForce (float angle, float distance)
	{
		float dangerCoeff = 1f;
		if (angle < BAD_ANGLE) {
			dangerCoeff += 2f * (1 - (angle - MIN_ANGLE) / 10f);
		}
		return 4.5f * dangerCoeff;
	}
}
