/*
 * Integer line-segment collider that works out, once in the constructor, a normal scaled to length
 * 1000 and the line's signed offset from the origin. After that, GetDistTo and
 * GetParamOfProjection need only a few multiplications per query. None of the derived values
 * change after construction.
 */
using System;
using Drarorel.DPPE.math;
using GPhysics.Abs.Colliders;

namespace Drarorel.DPPE.colliders
{
	public class DPPELineCollider : DPPECollider
	{
		public Vector2Int P1
		{
			get
			{
				return this.p1;
			}
		}

		public Vector2Int P2
		{
			get
			{
				return this.p2;
			}
		}

		public Vector2Int Normal
		{
			get
			{
				return this.normal;
			}
		}

		public DPPELineCollider(Vector2Int p1, Vector2Int p2) : base(ColliderType.Line)
		{
			this.p1 = p1;
			this.p2 = p2;
			// Cross product of the endpoints; its sign tells which side of the line the origin
			// lies on. It must be non-zero and the endpoints must differ, or the divisions below
			// get a zero divisor.
			int endpointCross = p1.X * p2.Y - p2.X * p1.Y;
			this.paramNormal = p2 - p1;
			this.paramOfset = p1;
			this.normal = new Vector2Int(this.paramNormal.Y, -this.paramNormal.X);
			int length = this.normal.Length;
			this.normal = this.normal * 1000 / length;
			int signedLength = -length * Math.Sign(endpointCross);
			// Example: P1 (0,10) and P2 (10,10) give cross -100, Normal (0,-1000) with Length 10,
			// signedLength 10, distToCenter -10 and normalToZero (0,-1000). GetDistTo then returns
			// 10 for the origin and -2 for (5,12).
			this.distToCenter = endpointCross / signedLength;
			this.normalToZero = this.normal * -Math.Sign(endpointCross);
			this.paramProjKoef = this.paramNormal.X * this.Normal.Y - this.paramNormal.Y * this.Normal.X;
		}

		public override ICollider Clone()
		{
			return new DPPELineCollider(this.p1, this.p2);
		}

		public int GetDistTo(Vector2Int point)
		{
			return this.normalToZero * point / 1000 - this.distToCenter;
		}

		public int GetParamOfProjection(Vector2Int point)
		{
			// Returns where the point's projection falls between P1 and P2, in thousandths: 0 at
			// P1 and 1000 at P2. With the example line above, (5,12) gives 500.
			return 1000 * (this.Normal.X * (this.paramOfset.Y - point.Y) - this.Normal.Y * (this.paramOfset.X - point.X)) / this.paramProjKoef;
		}

		private Vector2Int p1;

		private Vector2Int p2;

		private Vector2Int normal;

		private Vector2Int normalToZero;

		private int distToCenter;

		public Vector2Int paramNormal;

		public Vector2Int paramOfset;

		private int paramProjKoef;
	}
}
