namespace GPhysics.Abs.Actors
{
	/// <summary>
	/// A body of a scene; an inactive one takes no part in the simulation.
	/// </summary>
	public interface IActor
	{
		bool IsActive { get; set; }
	}
}
