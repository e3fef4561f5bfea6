/*
 * Scene-side shot prediction for a ball table. Sphere casts of ball radius find the nearest ball
 * or cushion, filtering colliders by name substring and by the Floor layer. Bank shots use a
 * mirrored ball position found by probing a cushion with five parallel casts. Physics-engine
 * collision events are turned into rays and hit points in scene space by dividing their
 * coordinates by 1000 and adding an offset. The small data classes at the end carry these results.
 */
using UnityEngine;
using System;

public static class PhysicsHelper
{
	private const float MIN_DELTA = 0.0001f;
	/// <summary>
	/// Hits nearer than this are dropped, including colliders the sphere already overlaps at its
	/// origin, which Unity reports at distance 0; also the floor below which a cue direction counts
	/// as too short.
	/// </summary>
	private const float MIN_COLLISION_DISTANCE = 0.01f;
	/// <summary>
	/// Tolerance for treating a normal component as 0 or ±1.
	/// </summary>
	private const float NORMAL_DELTA = 0.05f;
	/// <summary>
	/// Doubles as the no-hit distance and as the divisor from simulation units to scene units;
	/// casts have no length limit, so hits past 1000 count as misses.
	/// </summary>
	private const float DISTANCE_TO_RAYCAST = 1000;

	/// <summary>
	/// Public and mutable; sets the cast radius and the one- and two-radius offsets below.
	/// </summary>
	public static float BALL_RADIUS = 0.25f;

	public static bool IsHitWithBall(RaycastHit hit)
	{
		// The cue ball's name also contains "Ball", so it is excluded here.
		return hit.collider.name.Contains(BALL_COLLIDER_NAME) && !hit.collider.name.Contains(CUE_COLLIDER_NAME);
	}
	public static bool IsHitWithCushion(RaycastHit hit)
	{
		// The cloth name also contains "Collision", so cloth passes this test too.
		return hit.collider.name.Contains(CUSHION_COLLIDER_NAME);
	}

	public const string CLOTH_COLLIDER_NAME = "Collision_Cloth";
	public const string CUSHION_COLLIDER_NAME = "Collision";
	public const string BALL_COLLIDER_NAME = "Ball";
	public const string CUE_COLLIDER_NAME = "CueBall";

	public static RayCastHitData GetClosestBallHit(Vector3 start, Vector3 dir)
	{
		RaycastHit closestHit = new RaycastHit();
		// SphereCastAll returns hits in no set order, so the loop keeps the nearest.
		RaycastHit[] hits = Physics.SphereCastAll(new Ray(start, dir), BALL_RADIUS);

		int floorLayerId = LayerMask.NameToLayer("Floor");
		float distance = DISTANCE_TO_RAYCAST;
		for(int i=0; i<hits.Length; i++)
		{
			if(hits[i].collider.gameObject.layer == floorLayerId) continue;
			
			if(!hits[i].collider.name.Contains(CLOTH_COLLIDER_NAME)) {
				if(hits[i].distance < distance) {
					// The too-close test runs only on a nearer candidate; a skipped hit never
					// updates the distance.
					if(hits[i].distance < MIN_COLLISION_DISTANCE) continue;
					
					closestHit = hits[i];
					distance = hits[i].distance;
				}
			}
		}

		// With no qualifying hit the result holds a default RaycastHit, distance 1000 and isHit
		// false.
		return new RayCastHitData(closestHit, distance, distance < DISTANCE_TO_RAYCAST);
	}

	public static RayCastHitData GetClosestHitWithCushion(Vector3 start, Vector3 dir)
	{
		RaycastHit closestHit = new RaycastHit();
		RaycastHit[] hits = Physics.SphereCastAll(new Ray(start, dir), BALL_RADIUS);

		float distance = DISTANCE_TO_RAYCAST;
		for(int i=0; i<hits.Length; i++)
		{
			// Cloth goes first because its name contains the cushion name.
			if(hits[i].collider.name.Contains(CLOTH_COLLIDER_NAME)) continue;

			if(hits[i].distance < distance && hits[i].collider.name.Contains(CUSHION_COLLIDER_NAME)) {
				// Unlike the ball search, a hit exactly at MIN_COLLISION_DISTANCE is skipped here
				// too.
				if(hits[i].distance <= MIN_COLLISION_DISTANCE) continue;
				
				closestHit = hits[i];
				distance = hits[i].distance;
			}
		}

		return new RayCastHitData(closestHit, distance, distance < DISTANCE_TO_RAYCAST);
	}

	public static MirroredBallData GetMirroredBallPosition(Vector3 ballPosition, CushionPosition cushion)
	{
		Vector3 dir, helperAxis;
		// dir points from the ball toward the named cushion (Top -Z, Bottom +Z, Left +X, Right -X)
		// and helperAxis runs along that cushion.
		if(cushion == CushionPosition.Top)
		{
			dir = new Vector3(0, 0, -1);
			helperAxis = new Vector3(1, 0, 0);
			return GetMirroredPos(dir, helperAxis, ballPosition);
		}
		else if(cushion == CushionPosition.Bottom)
		{
			dir = new Vector3(0, 0, 1);
			helperAxis = new Vector3(1, 0, 0);
			return GetMirroredPos(dir, helperAxis, ballPosition);
		}
		else if(cushion == CushionPosition.Left)
		{
			dir = new Vector3(1, 0, 0);
			helperAxis = new Vector3(0, 0, 1);
			return GetMirroredPos(dir, helperAxis, ballPosition);
		}
		else if(cushion == CushionPosition.Right)
		{
			dir = new Vector3(-1, 0, 0);
			helperAxis = new Vector3(0, 0, 1);
			return GetMirroredPos(dir, helperAxis, ballPosition);
		}
		// Any other value returns a zero position and normal.
		return new MirroredBallData();
	}

	public static bool IsNormalFromCushion(Vector3 normal)
	{
		// Each of x and z must lie within 0.05 of 0 or of ±1, e.g. (0.98,0,0.02) passes and
		// (0.7,0,0.7) fails.
		if (Mathf.Abs (Mathf.Abs (normal.x) - 1) > NORMAL_DELTA && Mathf.Abs (normal.x) > NORMAL_DELTA) {
			return false;
		}
		if (Mathf.Abs (Mathf.Abs (normal.z) - 1) > NORMAL_DELTA && Mathf.Abs (normal.z) > NORMAL_DELTA) {
			return false;
		}
		return true;
	}

	private static MirroredBallData GetMirroredPos(Vector3 dir, Vector3 helperAxis, Vector3 pos)
	{
		MirroredBallData mirrorData = new MirroredBallData();

		Vector3 realHitPos = pos;

		// The offsets add up, so the five probes start -2, -1, +1, +4 and +8 units along
		// helperAxis from the ball.
		pos = pos - helperAxis*2;
		for(int i=0; i<5; ++i)
		{
			pos = pos + helperAxis*i;
			RayCastHitData hitData = GetClosestHitWithCushion(pos, dir);

			if(hitData.isHit) {
				Vector3 normal = hitData.hit.normal;

				// Only a cushion face whose normal points straight back against dir on both axes
				// is accepted.
				if(Mathf.Abs(normal.x + dir.x) < NORMAL_DELTA) {
					if(Mathf.Abs(hitData.hit.normal.z + dir.z) < NORMAL_DELTA) {
						var directionData = GetDirectionsAfterCushionCollision(hitData.hit, dir);

						Vector3 hitPosition = directionData.cueHitPosition;
						// The sideways coordinate is reset to the ball's, so only depth along dir
						// is measured.
						if(dir.x == 0) hitPosition.x = realHitPos.x;
						if(dir.z == 0) hitPosition.z = realHitPos.z;

						// Reflects the ball through the cushion line: e.g. ball at z 0, dir -Z,
						// ball center at the cushion z -3 gives distance 3 and a mirror at z -6.
						realHitPos = realHitPos + Vector3.Distance(hitPosition, realHitPos) * 2 * dir;

						mirrorData.position = realHitPos;
						mirrorData.cushionNormal = hitData.hit.normal;

						return mirrorData;
					}
				}
			}
		}

		// No square hit in any probe leaves position and normal at zero.
		return mirrorData;
	}

	public static bool HasCleanWayToPoint(GameObject ball, Vector3 pointPosition, float delta = MIN_DELTA)
	{
		return HasCleanWayToPoint(ball.transform.position, pointPosition, delta);
	}

	public static bool HasCleanWayToPoint(Vector3 startPos, Vector3 endPos, float delta = MIN_DELTA)
	{
		RayCastHitData ballHitData = GetClosestBallHit(startPos, endPos - startPos);
		
		if(ballHitData.isHit) {
			// The path counts as blocked only when the nearest ball is more than delta short of
			// endPos; a ball at or past endPos does not block.
			if(ballHitData.distance + delta < Vector3.Distance(endPos, startPos)) {
				return false;
			}
		}

		return true;
	}

	public static Vector3 GetBallHitPositionToPocket(GameObject ball, Vector3 pocketPosition)
	{
		Ray ballToPocketRay = new Ray(ball.transform.position, pocketPosition - ball.transform.position);
		Debug.DrawRay(ballToPocketRay.origin, ballToPocketRay.direction * 20);
		// The negative distance steps two radii back from the ball, away from the pocket: where
		// the shooting ball's center must touch to send it along the ray. DrawRay shows only in
		// the editor.
		return ballToPocketRay.GetPoint(- 2*BALL_RADIUS);
	}

	public static Vector3 GetDirection(Vector3 from, Vector3 to)
	{
		return (to - from).normalized;
	}

	public static float GetAngleBetweenHitAndPocket(GameObject shootingBall, Vector3 hitPosition, Vector3 pocketPosition)
	{
		return GetAngleBetweenHitAndPocket(shootingBall.transform.position, hitPosition, pocketPosition);
	}

	public static float GetAngleBetweenHitAndPocket(Vector3 shootingBallPosition, Vector3 hitPosition, Vector3 pocketPosition)
	{
		// a points from the shooting ball to the hit point; the result lies in 0..180.
		Vector3 a = hitPosition - shootingBallPosition;
		// b points from the pocket to the hit point, so 180° means a straight-in shot.
		Vector3 b = hitPosition - pocketPosition;
		
		return Vector3.Angle(a, b);
	}

	public static BallDirectionsData GetDirectionsAfterBallCollision(Drarorel.DPPE.events.DPPEEvent colEvent, Vector3 offset, Vector3 fallbackCueDirection)
	{
		// A collision that is not a DPPECollision gives null, and the next line then throws.
		Drarorel.DPPE.collisions.DPPECollision dppeCollision = colEvent.Collision as Drarorel.DPPE.collisions.DPPECollision;
		Vector3 ballHitPosition = new Vector3 (dppeCollision.ContactPoint.X / DISTANCE_TO_RAYCAST, 0,
		                                       dppeCollision.ContactPoint.Y / DISTANCE_TO_RAYCAST);
		ballHitPosition += offset;

		Vector3 ballHitPosition2 = new Vector3 (dppeCollision.Actor2ContactPosition.X / DISTANCE_TO_RAYCAST, 0,
		                                        dppeCollision.Actor2ContactPosition.Y / DISTANCE_TO_RAYCAST);
		ballHitPosition2 += offset;
		
		// Object-ball direction runs from the contact point to actor 2's contact position,
		// normalized.
		Vector3 ballDirection = ballHitPosition2 - ballHitPosition;
		ballDirection.Normalize();
		Ray ballDirectionRay = new Ray(ballHitPosition2, ballDirection);
		
		Vector3 cueHitPosition = new Vector3 (dppeCollision.Actor1ContactPosition.X / DISTANCE_TO_RAYCAST, 0,
		                                      dppeCollision.Actor1ContactPosition.Y / DISTANCE_TO_RAYCAST);
		cueHitPosition += offset;

		Vector3 ballHitPosition3 = new Vector3 (dppeCollision.Actor2ContactPosition.X / DISTANCE_TO_RAYCAST, 0,
		                                        dppeCollision.Actor2ContactPosition.Y / DISTANCE_TO_RAYCAST);
		ballHitPosition3 += offset;

		Vector3 cueHitPosition2 = new Vector3 (dppeCollision.Actor1.LastPosition.X / DISTANCE_TO_RAYCAST, 0,
		                                       dppeCollision.Actor1.LastPosition.Y / DISTANCE_TO_RAYCAST);
		cueHitPosition2 += offset;

		// Cue direction runs from actor 1's last position to its contact position; under 0.01 long
		// it is replaced by the fallback.
		Vector3 cueDirection = cueHitPosition - cueHitPosition2;
		if (cueDirection.magnitude < MIN_COLLISION_DISTANCE) {
			cueDirection = fallbackCueDirection;
		}

		cueDirection.Normalize();

		// Direction angle calculation
		float angle = Vector3.Angle (ballDirection, cueDirection);
		// Folds the angle into 0..90, e.g. 120 becomes 60.
		if (angle > 90) {
			angle = 180 - angle;
		}
		float sign = Mathf.Sign (Vector3.Dot(Vector3.up, Vector3.Cross(ballDirection, cueDirection)));

		// Velocity after impact, scaled like positions; cueBounceVelocity is its length, and the
		// ray normalizes its direction.
		Vector3 cueSpeedVector = new Vector3 (colEvent.SphereVelocityAfterCollision.X / DISTANCE_TO_RAYCAST, 0,
		                                      colEvent.SphereVelocityAfterCollision.Y / DISTANCE_TO_RAYCAST);
		Ray cueDirectionRay = new Ray(cueHitPosition, cueSpeedVector);

		float cueVelocity = cueSpeedVector.magnitude;

		BallDirectionsData data = new BallDirectionsData();
		data.angle = angle;
		data.cueDirectionRay = cueDirectionRay;
		data.ballDirectionRay = ballDirectionRay;
		data.cueHitPosition = cueHitPosition;
		// Stores actor 2's contact position, not the contact point.
		data.ballHitPosition = ballHitPosition3;
		data.cueBounceVelocity = cueVelocity;

		return data;
	}

	public static CushionDirectionsData GetDirectionsAfterCushionCollision (
		Drarorel.DPPE.events.DPPEEvent colEvent, Vector3 offset)
	{
		Drarorel.DPPE.collisions.DPPECollision dppeCollision = colEvent.Collision as Drarorel.DPPE.collisions.DPPECollision;

		// Dividing by 1000 before normalizing only changes the length, so the direction survives.
		Vector3 normal = new Vector3 (dppeCollision.Normal.X / DISTANCE_TO_RAYCAST, 0,
		                              dppeCollision.Normal.Y / DISTANCE_TO_RAYCAST);
		normal.Normalize();

		Vector3 cueHitPosition = new Vector3 (dppeCollision.ContactPoint.X / DISTANCE_TO_RAYCAST, 0,
		                                      dppeCollision.ContactPoint.Y / DISTANCE_TO_RAYCAST);
		cueHitPosition += offset;

		Vector3 cueSpeedVector = new Vector3 (colEvent.SphereVelocityAfterCollision.X / DISTANCE_TO_RAYCAST, 0,
		                                      colEvent.SphereVelocityAfterCollision.Y / DISTANCE_TO_RAYCAST);
		cueSpeedVector.Normalize();

		Ray cueDirectionRay = new Ray(cueHitPosition, cueSpeedVector);
		Ray cueNormalRay = new Ray(cueHitPosition, normal);

		CushionDirectionsData data = new CushionDirectionsData();
		data.reflectedRay = cueDirectionRay;
		data.normalRay = cueNormalRay;
		data.cueHitPosition = cueHitPosition;

		return data;
	}

	public static CushionDirectionsData GetDirectionsAfterCushionCollision(RaycastHit hit, Vector3 directionBeforeCollision)
	{
		Vector3 normal = hit.normal;
		// Flattening y keeps the normal on the table plane.
		normal.y = 0;

		// Near-axis normals snap to exact axes, e.g. (0.98,0,0.03) becomes (1,0,0).
		if (IsNormalFromCushion (normal)) {
			normal.x = Mathf.Round(normal.x);
			normal.z = Mathf.Round(normal.z);
			hit.normal = normal;
		}

		Ray normalRay = new Ray(hit.point, normal);
		// One radius out from the contact along the normal: the ball's center as it touches the
		// cushion.
		Vector3 cueHitPosition = normalRay.GetPoint(BALL_RADIUS);
		// Mirrors the incoming direction about the normal, e.g. (1,0,-1) off normal (0,0,1)
		// becomes (1,0,1).
		Ray cueDirectionRay = new Ray(cueHitPosition, Vector3.Reflect(directionBeforeCollision, normal));

		CushionDirectionsData data = new CushionDirectionsData();
		data.reflectedRay = cueDirectionRay;
		data.normalRay = normalRay;
		data.cueHitPosition = cueHitPosition;

		return data;
	}
}

public class RayCastHitData
{
	/// <summary>
	/// On a miss, hit is default and distance is 1000, so read isHit first.
	/// </summary>
	public RayCastHitData(RaycastHit h, float d, bool b)
	{
		hit = h;
		distance = d;
		isHit = b;
	}

	public RaycastHit hit;
	public float distance;
	public bool isHit;
}

public class BallDirectionsData
{
	public Ray cueDirectionRay;
	public Ray ballDirectionRay;
	
	public Vector3 cueHitPosition;
	public Vector3 ballHitPosition;
	
	public float angle;
	public float cueBounceVelocity;
}

public class CushionDirectionsData
{
	public Ray normalRay;
	public Ray reflectedRay;
	public Vector3 cueHitPosition;
}

public class MirroredBallData
{
	/// <summary>
	/// Starts at zero, so a failed mirror search reads as the origin.
	/// </summary>
	public Vector3 position = Vector3.zero;
	public Vector3 cushionNormal;
}
