using Drarorel.DPPE.math;

namespace Drarorel.DPPE.collisions.solvers
{
	public static class ImpulseResolutionSolver
	{
		public static void ResolveCollision(DPPECollision collision)
		{
			Vector2Int relativeVelocity = collision.Actor2.Velocity - collision.Actor1.Velocity;
			int relativeNormalSpeed = relativeVelocity * collision.Normal / 1000;
			if (relativeNormalSpeed > 0)
			{
				return;
			}
			// Restitution is in thousandths, here 0. The +10 below keeps a small impulse for slow
			// contacts. Example with approach speed -500 and inverse masses 1: impulse becomes 260,
			// and each velocity changes by 26 along the normal.
			int restitution = 0;
			int inverseMassSum = collision.Actor1.InverseMass + collision.Actor2.InverseMass;
			// Two actors with zero inverse mass get no response.
			if (inverseMassSum == 0)
			{
				return;
			}
			int impulse = -1 * (1000 + restitution) * relativeNormalSpeed / inverseMassSum;
			impulse = impulse / 1000 + 10;
			Vector2Int normalImpulse = impulse * collision.Normal / 10000;
			collision.Actor1.Velocity -= collision.Actor1.InverseMass * normalImpulse;
			collision.Actor2.Velocity += collision.Actor2.InverseMass * normalImpulse;
			collision.Actor1.LastGroupID = 0;
			collision.Actor2.LastGroupID = 0;
			collision.Actor1.State = State.Sliding;
			collision.Actor2.State = State.Sliding;
		}
	}
}
