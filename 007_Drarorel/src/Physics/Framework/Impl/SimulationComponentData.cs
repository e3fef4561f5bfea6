using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;

namespace Drarorel.Physics.Framework.Impl
{
	/// <summary>
	/// Frames and events collected while a shot is simulated: simDatas[i] holds the frames of actor
	/// i, frameCounts[i] their number, totalFrames the sum.
	/// </summary>
	public class SimulationComponentData
	{
		public bool areSleeping;

		public List<SimulationData>[] simDatas;

		public int[] frameCounts;

		public int totalFrames;

		public List<EventData> eventData;

		public SimulationComponentData(int actors)
		{
			simDatas = new List<SimulationData>[actors];
			for (int i = 0; i < actors; i++)
			{
				simDatas[i] = new List<SimulationData>();
			}
			frameCounts = new int[actors];
			eventData = new List<EventData>();
		}
	}
}
