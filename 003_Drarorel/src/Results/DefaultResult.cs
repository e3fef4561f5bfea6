/*
 * Result carrying a float value and a message, with NaN standing for no value given and the base
 * class holding any error.
 */
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    [Serializable]
    public class DefaultResult : Result<DefaultResult, DefaultErrorTypes>
    {
        protected float value;
        protected string message;

        public DefaultResult()
        {
            // NaN marks that no value was supplied.
            this.value = Single.NaN;
        }

        public DefaultResult(bool isError, string message)
        {
            // True attaches a plain Error; false leaves no error.
            this.error = isError ? new ResultError<DefaultErrorTypes>(DefaultErrorTypes.Error) : null;
            this.value = Single.NaN;
            this.message = message;
        }

        public DefaultResult(bool isError, float value, string message)
        {
            this.error = isError ? new ResultError<DefaultErrorTypes>(DefaultErrorTypes.Error) : null;
            this.value = value;
            this.message = message;
        }

        public float Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public string Message { get { return this.message; } }

        public override void Serialize(Builder builder)
        {
            // The base error is written first, and Deserialize reads in the same order.
            base.Serialize(builder);
            builder.Write("value", this.value);
            builder.Write("message", this.message);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            this.value = parser.ReadSingle("value");
            this.message = parser.ReadString("message");
        }
    }
}
