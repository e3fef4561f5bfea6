/*
 * Serializable pair of a code and a message; the code is either given as text or built from an
 * enum value.
 */
namespace Drarorel.Runtime
{
    using System;

    using Drarorel.Serialization;

    #region Error
    public sealed class Error : Serializable
    {
        private string code;
        private string message;

        public Error(string code, string message = null)
        {
            this.code = code;
            this.message = message;
        }

        public Error(Enum code, string message)
        {
            // Type name, a dash, then the value's name, so value Open of an enum State gives
            // "State-Open".
            this.code = code.GetType().Name + '-' + code;
            this.message = message;
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        #region ISerializable
        public override void Serialize(Builder builder)
        {
            builder.Write("code", code);
            builder.Write("message", message);
        }

        public override void Deserialize(Parser parser)
        {
            // Both fields are read back as strings under the same keys Serialize wrote.
            code = parser.ReadString("code", false);
            message = parser.ReadString("message", false);
        }
        #endregion
    }
    #endregion
}
