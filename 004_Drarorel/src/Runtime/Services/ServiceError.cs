/*
 * A serializable description of a failed service call: an error type, a code, an optional message
 * and, in memory only, the exception behind it. Serialize and Deserialize choose their field
 * layout from the stream version. FormatToError renders a multi-line report, which ToLogMessage
 * returns unchanged.
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;

namespace Drarorel.Runtime.Services
{
    [Serializable]
    public sealed class ServiceError : Serializable
    {
        private ServiceErrorType type;
        private string code;
        private string message;
        private Exception ex;

        public ServiceError() {
		}

        public ServiceError(ServiceErrorType type, string code, string message = null) {
            this.type = type;
            this.code = code;
            this.message = message;
        }

        /// <summary>
        /// The message becomes the name of the error type. The exception stays only in memory,
        /// since neither Serialize nor Deserialize touches it.
        /// </summary>
        public ServiceError(ServiceErrorType type, string code, Exception ex): this(type, code, type.ToString()) {
            this.ex = ex;
        }

        public ServiceErrorType Type {
            get { return type; }
        }

        public string Code {
            get { return code; }
        }

        public string Message {
            get { return message; }
        }

        public override void Serialize(Builder builder) {
            // Versions above 40400 include the code, and older ones carry only type and message.
            // These two branches must stay in step with Deserialize.
            if(builder.Version > 40400) {
                builder.Write("type", type);
                builder.Write("code", code);
                builder.Write("message", message);
            }
            else {
                builder.Write("type", type);
                builder.Write("message", message);
            }
        }


        /// <summary>
        /// Mirrors Serialize. An older stream carries no code, so code is not set.
        /// </summary>
        public override void Deserialize(Parser parser) {
            if(parser.Version > 40400) {
                type = (ServiceErrorType)parser.ReadEnum(typeof(ServiceErrorType), "type");
                code = parser.ReadString("code", false);
                message = parser.ReadString("message", false);
            }   
            else {
                type = (ServiceErrorType)parser.ReadEnum(typeof(ServiceErrorType), "type");
                message = parser.ReadString("message", false);
            }
        }


        /// <summary>
        /// A null message gives just the type name; otherwise the result is the type, " - ", and
        /// the message.
        /// </summary>
        public override string ToString() {
            return (message == null)? type.ToString():
                type.ToString() + " - " + message; 
        }


        public Exception Ex {
            get { return ex; }
        }


        /// <summary>
        /// The exception lines appear only when an exception was attached, which only the Exception
        /// constructor does. The builder comes from InstanceProvider and is disposed by the using
        /// block.
        /// </summary>
        public string FormatToError() {
            using(var builder = InstanceProvider.Get<TextBuilder>()) {
                builder.Append("Type: ").Append(type.ToString()).AppendLine();
                builder.Append("Message: ").Append(message).AppendLine();

                if(ex != null) {
                    builder.Append("EX_HEADER: ").Append(ExceptionUtil.ToHeader(ex)).AppendLine();
                    builder.Append("EX_MESSAGE: ").Append(ExceptionUtil.ToMessage(ex, false)).AppendLine();
                    builder.Append("EX_STACK: ").Append(ExceptionUtil.ToTrace(ex, false)).AppendLine();
                }

                return builder.ToString();
            }
        }

        public string ToLogMessage() {
            return FormatToError();
        }
	}
}
