/*
 * Internal IPhysicsSettings implementation with the same default values as DPPEPhysicsSettings.
 * Its backing fields are public, so code in the assembly can change a value after construction,
 * and the read-only properties then report the new value.
 */
namespace Drarorel.Physics.Framework.Settings
{
	internal sealed class PhysicsSettings : IPhysicsSettings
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

		/// <summary>
		/// A public field: writes to it bypass the properties.
		/// </summary>
		public int spinningFriction = 44;

		public int rollingFriction = 55;

		public int slidingFriction = 470;

		public int g = 9810;

		public int linearDamping = 997;

		public int angularDamping = 998;

		public int cushionBounciness = 900;
	}
}
