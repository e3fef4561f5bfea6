/*
 * Message payload that names one ball by a one-byte id, written and read under the key "ballID".
 */
using System;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	[Serializable]
	public class ReturnBallData : Serializable
	{
		private byte ballID;

		public ReturnBallData ()
		{
		}
		
		public byte BallId {
			get { return ballID; }
			set { this.ballID = value; }
		}

		public override void Deserialize (Parser parser)
		{
			ballID = parser.ReadByte ("ballID");
		}
		
		public override void Serialize (Builder builder)
		{
			builder.Write ("ballID", ballID);
		}
	}
}
