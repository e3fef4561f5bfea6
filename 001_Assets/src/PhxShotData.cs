/*
 * Holds one simulated shot in the same shape as IPhysics.Run output: flat frames, events,
 * per-actor frame counts, and a cue ball position that PrmShotResultCmd copies into the model.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.Framework.Simulation;

namespace Drarorel.Physics.Framework
{
public class ShotData : ISimulationData {
	public SimulationData[] simData;
	public EventData[] eventData;
	public int[] frameCounts;

	public Drarorel.Multiplayer.Maths.Vector2i lastCueBallPos;
	
	public ShotData() {

	}
}
}
