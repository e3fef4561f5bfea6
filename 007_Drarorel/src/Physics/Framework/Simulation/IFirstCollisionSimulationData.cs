namespace Drarorel.Physics.Framework.Simulation
{
	/// <summary>
	/// Result of a simulation run up to the cue ball's first collision (the aim line).
	/// </summary>
	public interface IFirstCollisionSimulationData
	{
	}
}
