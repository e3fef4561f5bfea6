/*
 * Holds one chat message (a short ID, a type, a text payload and an order value) and converts it
 * to and from the serialization format through paired Serialize and Deserialize overrides. Both
 * overrides share the same field keys and the same version test, so a written message reads back
 * with the same fields. Outside deserialization, only the text constructor sets any state.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Content
{
    [System.Serializable]
    public class ChatMessage : Serializable, IEntity<short>
    {
        private short id;
        private ChatMessageTypes type;
        private string data;
        private short order;

        #region Properties
        public short ID { get { return id; } }
        public string Key { get { return string.Empty; } }
        public ChatMessageTypes Type { get { return type; } }
        public string Data { get { return data; } }
        public short Order { get { return order; } }
        #endregion

        public ChatMessage() { }

        /// <summary>
        /// Creates a new instance of ChatMessage
        /// </summary>
        /// <param name="customMessage">The text to display.</param>
        public ChatMessage(string customMessage)
        {
            // Only type and text are set here, so id and order stay 0 until Deserialize fills
            // them.
            type = ChatMessageTypes.CustomText;
            data = customMessage;
        }

        #region Serialization
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt16("mid");
            type = (ChatMessageTypes)parser.ReadEnum(typeof(ChatMessageTypes), "t");
            data = parser.ReadString("d", false);

            //order is only supported after version 40400
            if (parser.Version > 40400)
            {
                // The test is strict. At version 40400 itself "o" is skipped, and order keeps its
                // current value, which is 0 on a fresh instance.
                order = parser.ReadInt16("o");
            }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("mid", id);
            builder.Write("t", type);
            builder.Write("d", data);

            //order is only supported after version 40400
            if (builder.Version > 40400)
            {
                builder.Write("o", order);
            }
        }
        #endregion
    }
}
