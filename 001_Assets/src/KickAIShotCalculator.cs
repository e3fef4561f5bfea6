/*
 * Another kick-shot search, built on the direct-pot contact point. For each ball and pocket, it
 * first needs a clear path from ball to pocket, then tries the four cushions. For each cushion it
 * aims the cue ball at the contact point mirrored for that cushion. If the ray hits something, it
 * requires clear paths from cue to rebound point and from there to the contact, plus a cut angle
 * of at least MIN_ANGLE. Rating and force use the base 105 and 115.
 */
using UnityEngine;
using System.Collections.Generic;

public class KickAIShotCalculator : BaseAIShotCalculator
{
	public KickAIShotCalculator () : base()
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
				List<CushionPosition> cushions = new List<CushionPosition> ();
				cushions.Add (CushionPosition.Top);
				cushions.Add (CushionPosition.Bottom);
				cushions.Add (CushionPosition.Left);
				cushions.Add (CushionPosition.Right);
				
				Vector3 hitPosition = PhysicsHelper.GetBallHitPositionToPocket (ball, pocket);
				
				if (!PhysicsHelper.HasCleanWayToPoint(ball, pocket)) {
					continue;
				}

				for (int k=0;k<cushions.Count;k++)
				{
					CushionPosition cp = cushions[k];
					Vector3 mirrored = PhysicsHelper.GetMirroredBallPosition(hitPosition, cp).position;
					
					Vector3 initialDir = PhysicsHelper.GetDirection (cue.transform.position, mirrored);
					RayCastHitData hitWithCushion = PhysicsHelper.GetClosestHitWithCushion (cue.transform.position, initialDir);
					if (hitWithCushion.isHit) {
						CushionDirectionsData cushionDirs = PhysicsHelper.GetDirectionsAfterCushionCollision (hitWithCushion.hit, initialDir);

						if (!PhysicsHelper.HasCleanWayToPoint (cue, cushionDirs.cueHitPosition)) {
							// The logged 1 or 2 tells which clear-path check rejected this
							// cushion.
							Debug.Log("1");
							continue;
						}
						
						if (!PhysicsHelper.HasCleanWayToPoint (cushionDirs.cueHitPosition, hitPosition)) {
							Debug.Log("2");
							continue;
						}

						float angle = PhysicsHelper.GetAngleBetweenHitAndPocket(cushionDirs.cueHitPosition, hitPosition, pocket);
						Debug.Log (angle);

						if (angle<MIN_ANGLE)
							continue;

						AIShot t = new AIShot ();
						t.expectedType = ShotType.Kick;
						// The stored direction is the initial aim toward the mirrored point, not
						// toward the rebound point.
						t.direction = initialDir;
						float distance = Vector3.Distance (ball.transform.position, pocket);
						t.force = GetForce (angle, distance);
						t.rating = ComputeRating (angle, distance);
						if (t.rating > currrate) {
							r.Add (t);
							currrate = t.rating;
						}
					}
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
			dangerCoeff = (angle - MIN_ANGLE) / 10f;
		}
		float distRate = Mathf.Clamp01 (1.5f / distance);
		// Example: angle 120 and distance 1 give 0.4 * 1 + 0.6 * (15 / 75) = 0.52, with no danger
		// cut since 120 is above 115.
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
