using Drarorel.DPPE.math;

namespace Drarorel.DPPE.collisions.solvers
{
	public static class ImpulseResolutionSolver
	{
		public static void ResolveCollision(DPPECollision collision)
		{
			Vector2Int vector2Int = collision.Actor2.Velocity - collision.Actor1.Velocity;
			int num = vector2Int * collision.Normal / 1000;
			if (num > 0)
			{
				return;
			}
			// Restitution is in thousandths, here 0. The +10 below keeps a small impulse for slow
			// contacts. Example with approach speed -500 and inverse masses 1: num4 becomes 260,
			// and each velocity changes by 26 along the normal.
			int num2 = 0;
			int num3 = collision.Actor1.InverseMass + collision.Actor2.InverseMass;
			// Two actors with zero inverse mass get no response.
			if (num3 == 0)
			{
				return;
			}
			int num4 = -1 * (1000 + num2) * num / num3;
			num4 = num4 / 1000 + 10;
			Vector2Int vector2Int2 = num4 * collision.Normal / 10000;
			collision.Actor1.Velocity -= collision.Actor1.InverseMass * vector2Int2;
			collision.Actor2.Velocity += collision.Actor2.InverseMass * vector2Int2;
			collision.Actor1.LastGroupID = 0;
			collision.Actor2.LastGroupID = 0;
			collision.Actor1.State = State.Sliding;
			collision.Actor2.State = State.Sliding;
		}
	}
}
