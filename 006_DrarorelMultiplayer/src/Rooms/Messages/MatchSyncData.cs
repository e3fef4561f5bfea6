/*
 * Carries one 64-bit timestamp value, serialized under the key binaryTimestamp.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Multiplayer;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	[Serializable]
	public class MatchSyncData : Drarorel.Serialization.Serializable {
		#region Serialized properties

		private long binaryTimestamp;
		#endregion
		
		#region Public properties
		/// <summary>
		/// Stored as a raw long; no conversion to a DateTime happens here.
		/// </summary>
		public long BinaryTimestamp {
			get { return binaryTimestamp; }
			set { binaryTimestamp = value; }
		}
		#endregion
		
		#region IConvertibleSerializable implementation
		
		public override void Deserialize(Parser parser) {
			binaryTimestamp = parser.ReadInt64("binaryTimestamp");
		}
		
		public override void Serialize(Builder builder) {
			builder.Write("binaryTimestamp", binaryTimestamp);
		}
		#endregion
	}
}
