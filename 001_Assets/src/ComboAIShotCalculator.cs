/*
 * Finds combination shots, in which the cue ball drives one ball into another that is potted. For
 * each ordered pair of distinct balls and each pocket, it works back from the pocket: first the
 * contact on ball1 that pots it, then the contact on ball2 that sends it to that point. Both cut
 * angles must reach MIN_ANGLE and three paths must be clear. The smaller angle sets force and
 * rating.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboAIShotCalculator : BaseAIShotCalculator
{
	private const float MIN_ANGLE = 105f; // 45+45+15
	private const float BAD_ANGLE = 130f; 
	
	public ComboAIShotCalculator () : base()
	{
		
	}
	
	public override List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		base.ComputeShot (balls, pockets, cue);
		
		List<AIShot> r = new List<AIShot> ();

		// currentBestRating
		float currrate = 0;
		
		for (int j = 0; j < balls.Count; j++) {
			for (int i = 0; i < pockets.Count; i++) {
				for (int x = 0; x < balls.Count; x++) {
					if (j == x)
						continue;
					GameObject ball1 = balls [j];
					GameObject ball2 = balls [x];
					Vector3 pocket = pockets [i];
					// hH1P is where ball2 must meet ball1, and cH2P is where the cue ball must
					// meet ball2.
					Vector3 hH1P = PhysicsHelper.GetBallHitPositionToPocket (ball1, pocket);
					Vector3 cH2P = PhysicsHelper.GetBallHitPositionToPocket (ball2, hH1P);
					float ball1Angle = PhysicsHelper.GetAngleBetweenHitAndPocket (cue, cH2P, hH1P);
					if (ball1Angle < MIN_ANGLE)
						continue;
					float ball2Angle = PhysicsHelper.GetAngleBetweenHitAndPocket (ball2, hH1P, pocket);
					if (ball2Angle < MIN_ANGLE)
						continue;
					if (!PhysicsHelper.HasCleanWayToPoint (ball1, pocket))
						continue;
					if (!PhysicsHelper.HasCleanWayToPoint (cue, cH2P))
						continue;
					if (!PhysicsHelper.HasCleanWayToPoint (ball2, hH1P))
						continue;
					AIShot t = new AIShot ();
					t.expectedType = ShotType.Combo;
					t.direction = PhysicsHelper.GetDirection (cue.transform.position, cH2P);
					// Distance adds ball1 to pocket and ball2 to its contact point. The cue ball's
					// own path is not counted.
					float distance = Vector3.Distance (ball1.transform.position, pocket) + Vector3.Distance (ball2.transform.position, hH1P);
					t.force = GetForce (Mathf.Min (ball1Angle, ball2Angle), distance);
					t.rating = ComputeRating (Mathf.Min (ball1Angle, ball2Angle), distance);
					if (t.rating > currrate) {
						r.Add(t);
						currrate = t.rating;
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
			dangerCoeff = (angle - MIN_ANGLE) / 25f;
		}
		float distRate = Mathf.Clamp01 (1.5f / distance);
		return 0.2f * distRate + 0.8f * angleCoeffincent * dangerCoeff;
	}

	protected override float GetForce (float angle, float distance)
	{
		float dangerCoeff = 1f;
		if (angle < BAD_ANGLE) {
			// Example: with a weaker angle of 110, dangerCoeff is 1 + 2 * (1 - 5 / 25) = 2.6,
			// giving force 11.7. From 130 up the force is 4.5.
			dangerCoeff += 2f * (1 - (angle - MIN_ANGLE) / 25f);
		}
		return 4.5f * dangerCoeff;
	}
}
