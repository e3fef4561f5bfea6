/*
 * Turns pairs of actors into DPPECollision records for the solver, either a moving circle against
 * a line wall (static) or two circles (dynamic). Each public method returns null for unsupported
 * collider types, builds a swept segment for the circle's motion and passes it to a DPPEPhysics
 * intersection test; on a hit it records which actor is which. The frame-rate overloads sweep from
 * Position to the position one fixed frame later, and the direction overloads sweep along an
 * explicit offset. The two private helpers push overlapping bodies apart by moving their positions
 * directly.
 */
using System;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;

namespace Drarorel.DPPE.collisions
{
	public static class CollisionChecker
	{
		public static DPPECollision GetStaticCollision(DPPEActor ball, DPPEActor wall, int fixedFramesPerSecond)
		{
			if (ball.Collider.Type != ColliderType.Circle)
			{
				return null;
			}
			if (wall.Collider.Type != ColliderType.Line)
			{
				return null;
			}
			DPPELineCollider dppelineCollider = wall.Collider as DPPELineCollider;
			DPPECircleCollider dppecircleCollider = ball.Collider as DPPECircleCollider;
			Vector2Int updatedPosition = ball.GetUpdatedPosition(fixedFramesPerSecond);
			// The ray from the current position to the next one is tested against the wall widened
			// by the ball's radius, which turns a circle-against-segment test into a
			// ray-against-capsule test.
			DPPECollision dppecollision = DPPEPhysics.IntersectRayCapsule(ball.Position, updatedPosition, dppelineCollider, dppecircleCollider.Radius);
			if (dppecollision == null)
			{
				return null;
			}
			dppecollision.Actor1 = ball;
			dppecollision.Actor2 = wall;
			dppecollision.IsStatic = true;
			// In a static hit only the ball moves, so its resting position is the contact point
			// itself, and ResolveStaticCollision later moves the ball there.
			dppecollision.Actor1ContactPosition = dppecollision.ContactPoint;
			return dppecollision;
		}

		public static DPPECollision GetStaticCollision(DPPEActor ball, DPPEActor wall, Vector2Int ballDirection)
		{
			if (ball.Collider.Type != ColliderType.Circle)
			{
				return null;
			}
			if (wall.Collider.Type != ColliderType.Line)
			{
				return null;
			}
			DPPELineCollider dppelineCollider = wall.Collider as DPPELineCollider;
			DPPECircleCollider dppecircleCollider = ball.Collider as DPPECircleCollider;
			// The sweep ends at Position plus the given offset instead of one frame ahead, so a
			// caller can probe any direction.
			Vector2Int p = ball.Position + ballDirection;
			DPPECollision dppecollision = DPPEPhysics.IntersectRayCapsule(ball.Position, p, dppelineCollider, dppecircleCollider.Radius);
			if (dppecollision == null)
			{
				return null;
			}
			dppecollision.Actor1 = ball;
			dppecollision.Actor2 = wall;
			dppecollision.IsStatic = true;
			dppecollision.Actor1ContactPosition = dppecollision.ContactPoint;
			return dppecollision;
		}

		public static DPPECollision GetDynamicCollision(DPPEActor a1, DPPEActor a2, int fixedFramesPerSecond)
		{
			if (a1.Collider.Type != ColliderType.Circle)
			{
				return null;
			}
			if (a2.Collider.Type != ColliderType.Circle)
			{
				return null;
			}
			int radius = (a1.Collider as DPPECircleCollider).Radius;
			int radius2 = (a2.Collider as DPPECircleCollider).Radius;
			DPPECollision dppecollision = DPPEPhysics.IntersectSphereSphere(a1.Position, a1.GetUpdatedPosition(fixedFramesPerSecond), a2.Position, a2.GetUpdatedPosition(fixedFramesPerSecond), radius, radius2);
			if (dppecollision == null)
			{
				return null;
			}
			dppecollision.Actor1 = a1;
			dppecollision.Actor2 = a2;
			return dppecollision;
		}

		public static DPPECollision GetDynamicCollision(DPPEActor a1, DPPEActor a2, Vector2Int ballDirection)
		{
			if (a1.Collider.Type != ColliderType.Circle)
			{
				return null;
			}
			if (a2.Collider.Type != ColliderType.Circle)
			{
				return null;
			}
			int radius = (a1.Collider as DPPECircleCollider).Radius;
			int radius2 = (a2.Collider as DPPECircleCollider).Radius;
			Vector2Int p = a1.Position + ballDirection;
			// The second actor gets the same start and end point, so it counts as standing still
			// during the probe.
			DPPECollision dppecollision = DPPEPhysics.IntersectSphereSphere(a1.Position, p, a2.Position, a2.Position, radius, radius2);
			if (dppecollision == null)
			{
				return null;
			}
			dppecollision.Actor1 = a1;
			dppecollision.Actor2 = a2;
			return dppecollision;
		}

		private static void FixCollisionOverlap(DPPEActor a1, DPPEActor a2, bool updatePosition = true)
		{
			Vector2Int direction = a2.Position - a1.Position;
			int radiusSum = (a1.Collider as DPPECircleCollider).Radius + (a2.Collider as DPPECircleCollider).Radius;
			// Only touching or overlapping circles are moved; comparing squared lengths lets the
			// early exit skip a root.
			if (direction.LengthSquard > radiusSum * radiusSum)
			{
				return;
			}
			int length = direction.Length;
			if (length != 0)
			{
				direction = direction * 1000 / length;
			}
			else
			{
				// Centres that coincide have no direction between them, so the pair is split along
				// +X.
				direction = new Vector2Int(1, 0) * 1000;
			}
			Vector2Int midpoint = (a1.Position + a2.Position) / 2;
			// Each body is placed (radiusSum+1)/2 from the midpoint. Example: centres (0,0) and
			// (100,0) with radii 60 and 60 give direction (1000,0) and an offset of 121000/2000 =
			// 60 after truncation, so the new positions are (-10,0) and (110,0).
			Vector2Int newPosition1 = midpoint - direction * (radiusSum + 1) / 2000;
			Vector2Int newPosition2 = midpoint + direction * (radiusSum + 1) / 2000;
			// When updatePosition is false the positions are computed but nothing is written.
			if (updatePosition && (a1.Position != newPosition1 || a2.Position != newPosition2))
			{
				a1.Position = newPosition1;
				a2.Position = newPosition2;
			}
		}

		private static void FixStaticCollisionOverlap(DPPEActor a1, DPPEActor a2)
		{
			int radius = (a1.Collider as DPPECircleCollider).Radius;
			int radiusSqr = (a1.Collider as DPPECircleCollider).RadiusSqr;
			bool overlapsWall = DPPEPhysics.IsIntersectRaySphere(a2.Collider as DPPELineCollider, a1.Position, radius, radiusSqr);
			if (overlapsWall)
			{
				// Distance from the centre to the line through P1, measured along the Normal,
				// which is scaled by 1000. Its absolute value is taken, so the push below always
				// goes along Normal.
				int distanceToLine = (a1.Position - (a2.Collider as DPPELineCollider).P1) * (a2.Collider as DPPELineCollider).Normal;
				if (distanceToLine < 0)
				{
					distanceToLine = -distanceToLine;
				}
				distanceToLine /= 1000;
				// Moves the ball so its centre ends one unit more than its radius from the line.
				// Example: radius 50 at distance 30 is pushed 21 units along Normal.
				a1.Position += (a2.Collider as DPPELineCollider).Normal * (radius + 1 - distanceToLine) / 1000;
			}
		}
	}
}
