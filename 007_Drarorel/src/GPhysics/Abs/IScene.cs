namespace GPhysics.Abs.Scene
{
	/// <summary>
	/// A physics scene of a world.
	/// </summary>
	public interface IScene
	{
		int ID { get; }

		/// <summary>
		/// Copies the state of the given live scene into this clone and returns this clone.
		/// </summary>
		IScene UpdateSimulationClone(IScene scene);
	}
}
