namespace GPhysics.Abs.Collisions
{
	/// <summary>
	/// A contact between two actors; Time is the fraction of the step or ray, 0..1000.
	/// </summary>
	public interface ICollision
	{
		int Time { get; }
	}
}
