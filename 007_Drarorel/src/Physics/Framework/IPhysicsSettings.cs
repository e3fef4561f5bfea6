namespace Drarorel.Physics.Framework
{
	/// <summary>
	/// Ball physics constants, all integers: friction coefficients in thousandths, G in physics
	/// units/s², dampings (per step) and bounciness as factors over 1000.
	/// </summary>
	public interface IPhysicsSettings
	{
		int SpinningFriction { get; }

		int RollingFriction { get; }

		int SlidingFriction { get; }

		int G { get; }

		int LinearDamping { get; }

		int AngularDamping { get; }

		int CushionBounciness { get; }
	}
}
