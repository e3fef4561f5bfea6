namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Collections;
    using Drarorel.Principal;
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// A custom event made of a string key and a table of values.
    /// </summary>
    [Serializable]
    public sealed class CustomEventData : Serializable, IEventData
    {
        #region Enums

        /// <summary>
        /// Not used by anything in this class.
        /// </summary>
        public enum ErrorType
        {
            None,
            Error,
            Blocked,
        }
        #endregion

        // Fields
        private string key;
        private CustomTable value;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEventData"/> class.
        /// </summary>
        public CustomEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEventData"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The table.</param>
        public CustomEventData(string key, CustomTable value)
        {
            this.key = key;
            this.value = value;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public CustomTable Value
        {
            get
            {
                return value;
            }
        }

        #region Implementation of ISerializable

        /// <summary>
        /// Serialize object to the builder
        /// </summary>
        /// <param name="builder">The builder that serializes object.</param>
        public override void Serialize(Builder builder)
        {
            builder.Write("key", key);
            builder.Write("value", value);
        }

        /// <summary>
        /// Deserialize object from the parser
        /// </summary>
        /// <param name="parser">The parser that deserializes object.</param>
        public override void Deserialize(Parser parser)
        {
            key = parser.ReadString("key", false);
            // A missing "value" comes back as null.
            value = parser.ReadTable("value", null);
        }
        #endregion
    }
}
