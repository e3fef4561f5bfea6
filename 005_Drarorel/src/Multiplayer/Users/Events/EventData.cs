namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Principal;
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// A general event: a type name together with an untyped value.
    /// </summary>
    [Serializable]
    public sealed class EventData : Serializable, IEventData
    {
        // Fields
        private string type;
        private Unknown value;

        public EventData()
        {
        }

        public EventData(string type, Unknown value)
        {
            this.type = type;
            this.value = value;
        }

        #region Implementation of ISerializable

        /// <summary>
        /// Serialize object to the builder
        /// </summary>
        /// <param name="builder">The builder that serializes object.</param>
        public override void Serialize(Builder builder)
        {
            builder.Write("type", this.type);
            builder.Write("value", this.value);
        }

        /// <summary>
        /// Deserialize object from the parser
        /// </summary>
        /// <param name="parser">The parser that deserializes object.</param>
        public override void Deserialize(Parser parser)
        {
            this.type = parser.ReadString("type", false);
            // The value stays Unknown until a consumer interprets it according to the type.
            this.value = parser.ReadUnknown("value");
        }

        #endregion
    }
}
