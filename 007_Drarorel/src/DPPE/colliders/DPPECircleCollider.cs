/*
 * Immutable integer circle collider. The radius is fixed at construction and its square is cached,
 * and the operators return new colliders with a scaled radius instead of changing this one.
 */
using Drarorel.DPPE.math;
using GPhysics.Abs.Colliders;

namespace Drarorel.DPPE.colliders
{
	public class DPPECircleCollider : DPPECollider
	{
		public int Radius
		{
			get
			{
				return this.radius;
			}
		}

		public int RadiusSqr
		{
			get
			{
				return this.radiusSqr;
			}
		}

		public DPPECircleCollider(int radius) : base(ColliderType.Circle)
		{
			this.radius = radius;
			// Cached for callers such as CollisionChecker.FixStaticCollisionOverlap, so the square
			// is not recomputed on each test; radius 50 stores 2500.
			this.radiusSqr = radius * radius;
		}

		public override ICollider Clone()
		{
			return new DPPECircleCollider(this.radius);
		}

		public static DPPECircleCollider operator *(DPPECircleCollider c, int a)
		{
			return new DPPECircleCollider(c.radius * a);
		}

		public static DPPECircleCollider operator *(int a, DPPECircleCollider c)
		{
			return c * a;
		}

		public static DPPECircleCollider operator /(DPPECircleCollider c, int a)
		{
			return new DPPECircleCollider(c.radius / a);
		}

		public static DPPECircleCollider operator /(int a, DPPECircleCollider c)
		{
			return new DPPECircleCollider(a / c.radius);
		}

		private int radius;

		private int radiusSqr;
	}
}
