/*
 * Error record pairing an enum-like value with a message; the one-argument constructor uses the
 * value's text as message. The type is written through Enum.ToObject, which needs TErrorEnum to be
 * an enum, and read back with ReadEnum.
 */
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    [Serializable]
    public sealed class ResultError<TErrorEnum> : Serializable
        where TErrorEnum : IConvertible, IFormattable, IComparable
    {
        private TErrorEnum type;
        private string message;

        public ResultError() { }

        public ResultError(TErrorEnum type) : this(type, type.ToString()) { }

        public ResultError(TErrorEnum type, string message)
        {
            this.type = type;
            this.message = message;
        }

        public TErrorEnum Type { get { return this.type; } }

        public String Message
        {
            get { return this.message; }
            internal set { this.message = value; }
        }

        /// <summary>
        /// Compares through CompareTo, so equal values give true.
        /// </summary>
        public bool Is(TErrorEnum value) { return this.type.CompareTo(value) == 0; }

        /// <summary>
        /// E.g. type NotFound with message x gives NotFound - x; a null message gives just the
        /// type.
        /// </summary>
        public override String ToString() { return this.message == null ? type.ToString() : type + " - " + this.message; }

        public override void Serialize(Builder builder)
        {
            builder.Write("type", (Enum)Enum.ToObject(typeof(TErrorEnum), this.type));
            builder.Write("message", this.message);
        }

        public override void Deserialize(Parser parser)
        {
            this.type = (TErrorEnum)parser.ReadEnum(typeof(TErrorEnum), "type");
            this.message = parser.ReadString("message");
        }
    }
}
