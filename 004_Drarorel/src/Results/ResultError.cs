/*
 * Pairs an error enum value with a message and serializes both, writing the value through
 * Enum.ToObject, so TErrorEnum must be an enum type at run time.
 */
namespace Drarorel.Results
{
    using System;

    using Drarorel.Serialization;

    #region ResultError (TErrorEnum)
    [Serializable]
    public sealed class ResultError<TErrorEnum> : Serializable
        where TErrorEnum : IConvertible, IFormattable, IComparable
    {
        private TErrorEnum type;
        private string message;

        public ResultError() { }
        /// <summary>
        /// Defaults the message to the value's name, so ToString then shows the name twice, once on
        /// each side of the dash.
        /// </summary>
        public ResultError(TErrorEnum type) : this(type, type.ToString()) { }
        public ResultError(TErrorEnum type, string message)
        {
            this.type = type;
            this.message = message;
        }

        public TErrorEnum Type
        { get { return type; } }

        public string Message
        {
            get { return message; }
            internal set { message = value; }
        }

        /// <summary>
        /// Compares through IComparable, so equal underlying values count as the same error.
        /// </summary>
        public bool Is(TErrorEnum value)
        { return type.CompareTo(value) == 0; }

        /// <summary>
        /// Only a null message drops the dash; an empty one still gives the name followed by " - ".
        /// </summary>
        public override string ToString()
        { return message == null ? type.ToString() : type + " - " + message; }

        #region ISerializable
        public override void Serialize(Builder builder)
        {
            builder.Write("type", (Enum)Enum.ToObject(typeof(TErrorEnum), type));
            builder.Write("message", message);
        }

        public override void Deserialize(Parser parser)
        {
            type = (TErrorEnum)parser.ReadEnum(typeof(TErrorEnum), "type");
            message = parser.ReadString("message", false);
        }
        #endregion
    }
    #endregion
}
