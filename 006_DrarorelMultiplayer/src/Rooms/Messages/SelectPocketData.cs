/*
 * Carries the chosen pocket ID as a single byte under key pocketID, with a settable property and a
 * parameterless constructor for the parser.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Multiplayer;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	[Serializable]
	public class SelectPocketData : Drarorel.Serialization.Serializable {
		#region Serialized properties
		private byte  pocketID;
		#endregion
		
		#region Public properties
		public byte PocketID {
			get { return pocketID; }
			set { pocketID = value; }
		}
		#endregion
		
		public SelectPocketData() {}
		
		#region IConvertibleSerializable implementation
		
        public override void Deserialize(Drarorel.Serialization.Parser parser) {
			// Being a byte, the value ranges from 0 to 255.
			pocketID = parser.ReadByte("pocketID");
		}
		
        public override void Serialize(Drarorel.Serialization.Builder builder) {
			builder.Write("pocketID", pocketID);
		}
		#endregion
	}
}
