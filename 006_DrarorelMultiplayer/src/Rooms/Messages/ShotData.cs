using System;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	[Serializable]
	public class ShotData : Serializable
	{
		private EventData[] eventData;
		
		/// <summary>
		/// Arrays start empty rather than null so a shot with no events or positions still
		/// serializes and iterates.
		/// </summary>
		public ShotData ()
		{
			this.eventData = new EventData[0];
			this.FinalPositions = new Vector2i[0];
		}

		public Vector2i[] FinalPositions { get; set; }

		/// <summary>
		/// Frames of the longest ball track of the shooter's simulation, and the frame rate it ran
		/// at, so the other side can play the shot back at the same length.
		/// </summary>
		public int AnimationFrameCount { get; set; }

		public int DeviceFrameRate { get; set; }
		
		public EventData[] EventData {
			get { return eventData; }
			set { this.eventData = value; }
		}

		public override void Deserialize (Parser parser)
		{
			// Final positions are read before events, mirroring Serialize; keep both orders and
			// key names in step.
			FinalPositions = parser.ReadArray<Vector2i> ("finalPositions");
			eventData = parser.ReadArray<EventData> ("eventData");
			AnimationFrameCount = parser.ReadInt32 ("animationFrameCount");
			DeviceFrameRate = parser.ReadInt32 ("deviceFrameRate");
		}
		
		public override void Serialize (Builder builder)
		{
			builder.Write ("finalPositions", FinalPositions);
			builder.Write ("eventData", eventData);
			builder.Write ("animationFrameCount", AnimationFrameCount);
			builder.Write ("deviceFrameRate", DeviceFrameRate);
		}
	}
}
