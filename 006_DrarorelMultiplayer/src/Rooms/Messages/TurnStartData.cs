/*
 * Carries turn start data: a short turn ID, the user ID and three durations. Values are fixed at
 * construction or read by Deserialize, which handles an older wire form of the ID.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	[Serializable]
	public class TurnStartData : Serializable {
		#region Properties
		private short id;
		
		public short ID { get { return id; } }

		private long userID;
		
		public long UserID {
			get { return userID; }
		}
		
		private int animationDuration;
		
		public int AnimationDuration {
			get { return animationDuration; }
		}
		
		private int waitingDuration;
		
		public int WaitingDuration {
			get { return waitingDuration; }
		}
		
		private int shotDuration;
		
		public int ShotDuration {
			get { return shotDuration; }
		}
		#endregion
		
		#region Constructors
		public TurnStartData() {
		}
		
		public TurnStartData(short id, long userID, int animationDuration, int waitingDuration, int shotDuration) {
			this.id = id;
			this.userID = userID;
			this.animationDuration = animationDuration;
			this.waitingDuration = waitingDuration;
			this.shotDuration = shotDuration;
		}
		
		#endregion
		
		#region IConvertibleSerializable implementation
		
        public override void Deserialize(Parser parser) {
			if (parser.Version < 40300) {
				// Before version 40300 the ID was stored as Int32 and is narrowed to short here.
				// The cast keeps only the low 16 bits, so 70000 would become 4464.
				id = (short)parser.ReadInt32("id");
			} else {
				id = parser.ReadInt16("id");
			}
			userID = parser.ReadInt64("u");
			
			animationDuration = parser.ReadInt32("a");
			waitingDuration = parser.ReadInt32("w");
			shotDuration = parser.ReadInt32("s");
		}
		
        public override void Serialize(Builder builder) {
			// Serialize always writes the short form, whatever the builder's version.
			builder.Write("id", id);
			builder.Write("u", userID);
			builder.Write("a", animationDuration);
			builder.Write("w", waitingDuration);
			builder.Write("s", shotDuration);
		}
		#endregion
	}
}
