namespace Drarorel.Physics.Framework.Simulation
{
	/// <summary>
	/// Result of a full simulation run.
	/// </summary>
	public interface ISimulationData
	{
	}
}
