/*
 * Applies the response to one DPPECollision in integer arithmetic, with normals and factors scaled
 * by 1000. ResolveCollision sends wall hits to ResolveStaticCollision. Other contacts go first to
 * CheckTrigger, which may consume them, and otherwise to ResolveDynamicCollision, which exchanges
 * normal momentum between two balls. The resolvers write Position, Velocity, AngularVelocity and
 * State on the actors, keep LastCollisionPoint and LastGroupID up to date, and return whether they
 * changed anything.
 */
using System;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;

namespace Drarorel.DPPE.collisions.solvers
{
	public static class CollisionSolver
	{
		public static bool ResolveCollision(DPPECollision collision)
		{
			if (collision.IsStatic)
			{
				return CollisionSolver.ResolveStaticCollision(collision);
			}
			// The || short-circuits, so when either actor is a trigger the dynamic response is
			// skipped.
			return CollisionSolver.CheckTrigger(collision) || CollisionSolver.ResolveDynamicCollision(collision);
		}

		public static bool ResolveStaticCollision(DPPECollision collision)
		{
			// A hit at the same point as the previous bounce, or against the same wall group, is
			// ignored, so that group is not resolved twice in a row.
			if (collision.ContactPoint == collision.Actor1.LastCollisionPoint)
			{
				return false;
			}
			if (collision.Actor1.LastGroupID == collision.Actor2.GroupID)
			{
				return false;
			}
			collision.Actor1.Position = collision.ContactPoint;
			// Reflects the velocity, then keeps CushionBounciness thousandths of it; with 900, a
			// reflected (1000,0) becomes (900,0).
			collision.Actor1.Velocity = DPPEPhysics.ReflectRay(collision.Actor1.Velocity, collision.Normal) * DPPE.PHYSICS.CushionBounciness / 1000;
			collision.Actor1.LastCollisionPoint = collision.ContactPoint;
			collision.Actor1.LastGroupID = collision.Actor2.GroupID;
			int oldSpinLength = collision.Actor1.AngularVelocity.Length;
			// The cross product of up (0,1,0) with (vx,0,vy) is (vy,0,-vx), a horizontal axis
			// perpendicular to the new velocity. The old spin magnitude is reapplied about that
			// axis and divided by 2000.
			Vector3Int spinAxis = Vector3Int.Cross(new Vector3Int(0, 1, 0), new Vector3Int(collision.Actor1.Velocity.X, 0, collision.Actor1.Velocity.Y));
			spinAxis.Normalize();
			collision.Actor1.AngularVelocity = spinAxis * oldSpinLength / 2000;
			collision.Actor1.State = State.Sliding;
			return true;
		}

		public static bool ResolveDynamicCollision(DPPECollision collision)
		{
			Vector2Int relativeVelocity = collision.Actor2.Velocity - collision.Actor1.Velocity;
			int relativeNormalSpeed = relativeVelocity * collision.Normal / 1000;
			// A positive relative normal speed means the bodies are already moving apart.
			if (relativeNormalSpeed > 0)
			{
				return false;
			}
			// At zero approach speed both velocities are replaced by a push that grows with the
			// overlap. Example: radii 100 and 100 with contact centres 190 apart give overlap 10
			// and half 5, and each velocity becomes Normal times 5*50/1000, in opposite
			// directions.
			if (relativeNormalSpeed == 0)
			{
				if (collision.Actor1.Collider.Type != ColliderType.Circle)
				{
					return false;
				}
				if (collision.Actor2.Collider.Type != ColliderType.Circle)
				{
					return false;
				}
				int radiusSum = (collision.Actor1.Collider as DPPECircleCollider).Radius + (collision.Actor2.Collider as DPPECircleCollider).Radius;
				int overlap = radiusSum - (collision.Actor1ContactPosition - collision.Actor2ContactPosition).Length;
				// An odd overlap is rounded up to even so the two halves match; an overlap of zero
				// or less still gets a half of 1.
				overlap += (overlap & 1);
				int halfOverlap = Math.Max(overlap / 2, 1);
				collision.Actor1.Velocity = collision.Normal * -halfOverlap * REPULTION_FORCE_AMOUNT / 1000;
				collision.Actor2.Velocity = collision.Normal * halfOverlap * REPULTION_FORCE_AMOUNT / 1000;
			}
			collision.Actor1.Position = collision.Actor1ContactPosition;
			collision.Actor2.Position = collision.Actor2ContactPosition;
			collision.Actor1.LastCollisionPoint = collision.ContactPoint;
			collision.Actor2.LastCollisionPoint = collision.ContactPoint;
			// Clearing the group lets the next wall hit pass the LastGroupID check in
			// ResolveStaticCollision.
			collision.Actor1.LastGroupID = 0;
			collision.Actor2.LastGroupID = 0;
			int normalSpeed1 = collision.Actor1.Velocity * collision.Normal / 1000;
			int normalSpeed2 = collision.Actor2.Velocity * collision.Normal / 1000;
			// The relative normal speed is not positive here, so normalSpeed1 is at least
			// normalSpeed2 and exchange is not negative. The exception is the resting branch,
			// whose velocities make it negative, so the MIN_REFLECT_FORCE_FACTOR floor applies.
			// Example: masses 1 and 1 with speeds 600 and 0 give exchange 600 and shares 630 and
			// 570.
			int exchange = 2 * (normalSpeed1 - normalSpeed2) / (collision.Actor1.Mass + collision.Actor2.Mass);
			int share1 = exchange * 1050 / 1000;
			int share2 = exchange * 950 / 1000;
			// The larger share goes to the first actor when the ID sum is odd and to the second
			// when it is even, so the split depends only on the IDs.
			if ((collision.Actor1.ID + collision.Actor2.ID) % 2 == 0)
			{
				CollisionSolver.SwitchValues(ref share1, ref share2);
			}
			collision.Actor1.Velocity -= Math.Max(share1, MIN_REFLECT_FORCE_FACTOR) * collision.Actor2.Mass * collision.Normal / 1000;
			collision.Actor2.Velocity += Math.Max(share2, MIN_REFLECT_FORCE_FACTOR) * collision.Actor1.Mass * collision.Normal / 1000;
			int speed1 = collision.Actor1.Velocity.Length;
			Vector3Int spinAxis1 = Vector3Int.Cross(new Vector3Int(0, 1, 0), new Vector3Int(collision.Actor1.Velocity.X, 0, collision.Actor1.Velocity.Y));
			spinAxis1.Normalize();
			int speed2 = collision.Actor2.Velocity.Length;
			Vector3Int spinAxis2 = Vector3Int.Cross(new Vector3Int(0, 1, 0), new Vector3Int(collision.Actor2.Velocity.X, 0, collision.Actor2.Velocity.Y));
			spinAxis2.Normalize();
			collision.Actor1.AngularVelocity += spinAxis1 * speed1 / 2000;
			collision.Actor2.AngularVelocity += spinAxis2 * speed2 / 2000;
			// Halving after the addition damps the combined spin.
			collision.Actor1.AngularVelocity = collision.Actor1.AngularVelocity / 2;
			collision.Actor2.AngularVelocity = collision.Actor2.AngularVelocity / 2;
			collision.Actor1.State = State.Sliding;
			collision.Actor2.State = State.Sliding;
			return true;
		}

		private static bool CheckTrigger(DPPECollision collision)
		{
			// The non-trigger actor is stopped and deactivated, and the trigger itself is left as
			// it is. If both actors are triggers, only Actor2 is stopped.
			if (collision.Actor1.isTrigger)
			{
				collision.Actor2.Velocity = Vector2Int.Zero;
				collision.Actor2.AngularVelocity = Vector3Int.Zero;
				collision.Actor2.IsActive = false;
				return true;
			}
			if (collision.Actor2.isTrigger)
			{
				collision.Actor1.Velocity = Vector2Int.Zero;
				collision.Actor1.AngularVelocity = Vector3Int.Zero;
				collision.Actor1.IsActive = false;
				return true;
			}
			return false;
		}

		private static void SwitchValues(ref int a, ref int b)
		{
			int temp = a;
			a = b;
			b = temp;
		}

		/// <summary>
		/// Equals the 50-thousandth gap between the 1050 and 950 factors and 1000.
		/// </summary>
		private const int FORCE_ASYMMETRY_MODIFIER = 50;

		/// <summary>
		/// Turns half the overlap, in thousandths, into the separating speed of a resting contact.
		/// </summary>
		private const int REPULTION_FORCE_AMOUNT = 50;

		/// <summary>
		/// Floor on each share, so every resolved dynamic contact pushes the bodies apart at least
		/// a little.
		/// </summary>
		private const int MIN_REFLECT_FORCE_FACTOR = 2;
	}
}
