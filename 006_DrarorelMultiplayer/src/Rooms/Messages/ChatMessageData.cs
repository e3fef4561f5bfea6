/*
 * Carries a chat message ID and, on newer protocol versions, custom text. Both fields are read and
 * written in the same order, and the custom text is gated by the same version test on each side.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Multiplayer;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	[Serializable]
	public class ChatMessageData : Drarorel.Serialization.Serializable {

		#region Serialized properties
		private short  messageID;
		private string customText;
		#endregion
		
		#region Public properties
		public short MessageID {
			get { return messageID; }
			set { messageID = value; }
		}
		
		public string CustomText {
			get { return customText; }
			set { customText = value; }
		}
		
		#endregion
		
		public ChatMessageData() {}
		
		#region IConvertibleSerializable implementation
		
        public override void Deserialize(Drarorel.Serialization.Parser parser) {
			messageID = parser.ReadInt16("mid");
			// At version 40400 or below, only the ID is read, so customText keeps its prior value,
			// which is null on a fresh instance.
			if (parser.Version > 40400) { customText = parser.ReadString("ct", false); }
		}
		
        public override void Serialize(Drarorel.Serialization.Builder builder) {
			builder.Write("mid", messageID);
			if (builder.Version > 40400) { builder.Write("ct", customText); }
		}
		#endregion
	}
}
