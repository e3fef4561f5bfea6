/*
 * Finds bank shots, in which the object ball meets a cushion before the pocket. For each ball,
 * pocket and cushion, GetShot aims the ball at the pocket mirrored for that cushion. It needs a
 * cushion hit, a cut angle of at least BAD_ANGLE and three clear paths, then rates the shot. A
 * shot is added only if it beats every earlier rating, so the last entry rates best.
 */
using UnityEngine;
using System.Collections.Generic;

public class BankAIShotCalculator : BaseAIShotCalculator
{
	private const float MIN_ANGLE = 105f; // 45+45+15
	/// <summary>
	/// These private constants hide the base ones for code in this class, so BAD_ANGLE here is 130,
	/// not 115.
	/// </summary>
	private const float BAD_ANGLE = 130f; 

	public BankAIShotCalculator () : base()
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

	private AIShot GetShot (GameObject ball, Vector3 pocket, CushionPosition cp)
	{
		MirroredBallData mirrored = PhysicsHelper.GetMirroredBallPosition (pocket, cp);

		Vector3 initialDir = PhysicsHelper.GetDirection (ball.transform.position, mirrored.position);
		RayCastHitData hitWithCushion = PhysicsHelper.GetClosestHitWithCushion (ball.transform.position, initialDir);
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

		// The cue ball must strike the object ball at this contact point for the ball to head to
		// the cushion point, and the cut angle is measured there.
		Vector3 ballHitToPocket = PhysicsHelper.GetBallHitPositionToPocket (ball, cushionDirs.cueHitPosition);
		float ballAngle = PhysicsHelper.GetAngleBetweenHitAndPocket (cue.transform.position, ballHitToPocket, cushionDirs.cueHitPosition);

		if (ballAngle < BAD_ANGLE) {
			return null;
		}

		if (!PhysicsHelper.HasCleanWayToPoint (ball, cushionDirs.cueHitPosition)) {
			return null;
		}

		if (!PhysicsHelper.HasCleanWayToPoint (cue, ballHitToPocket)) {
			return null;
		}

		if (!PhysicsHelper.HasCleanWayToPoint (cushionDirs.cueHitPosition, pocket)) {
			return null;
		}

		AIShot r = new AIShot ();
		r.expectedType = ShotType.Bank;
		r.direction = PhysicsHelper.GetDirection (cue.transform.position, ballHitToPocket);
		// Distance counts only the object ball's path: ball to cushion plus cushion to pocket.
		float distance = Vector3.Distance (ball.transform.position, cushionDirs.cueHitPosition) + Vector3.Distance (cushionDirs.cueHitPosition, pocket);
		r.force = GetForce (ballAngle, distance);
		r.rating = ComputeRating (ballAngle, distance);

		return r;
	} 

	protected override float ComputeRating (float angle, float distance)
	{
		// Example: angle 150 and distance 3 give an angle term of 45 / 75 = 0.6, danger 1 and
		// distRate 0.5, so the rating is 0.2 * 0.5 + 0.8 * 0.6 = 0.58.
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
		// Below BAD_ANGLE the force grows as the angle drops, from 6 at 130 up to 18 at 105. From
		// 130 up it stays 6.
		float dangerCoeff = 1f;
		if (angle < BAD_ANGLE) {
			dangerCoeff += 2f * (1 - (angle - MIN_ANGLE) / 25f);
		}
		return 6f * dangerCoeff;
	}
}
