/*
 * Read-only set of integer physics constants exposed through IPhysicsSettings. There are no
 * setters, so every instance carries the values in the field initialisers.
 */
using Drarorel.Physics.Framework;

namespace Drarorel.DPPE.scene
{
	public class DPPEPhysicsSettings : IPhysicsSettings
	{
		public int SpinningFriction
		{
			get
			{
				return this.spinningFriction;
			}
		}

		public int RollingFriction
		{
			get
			{
				return this.rollingFriction;
			}
		}

		public int SlidingFriction
		{
			get
			{
				return this.slidingFriction;
			}
		}

		public int G
		{
			get
			{
				return this.g;
			}
		}

		public int LinearDamping
		{
			get
			{
				return this.linearDamping;
			}
		}

		public int AngularDamping
		{
			get
			{
				return this.angularDamping;
			}
		}

		public int CushionBounciness
		{
			get
			{
				return this.cushionBounciness;
			}
		}

		private int spinningFriction = 44;

		private int rollingFriction = 55;

		private int slidingFriction = 470;

		private int g = 9810;

		private int linearDamping = 997;

		private int angularDamping = 998;

		/// <summary>
		/// Where CollisionSolver multiplies a reflected velocity by CushionBounciness and divides
		/// by 1000, a value of 900 keeps 90 percent of the speed.
		/// </summary>
		private int cushionBounciness = 900;
	}
}
