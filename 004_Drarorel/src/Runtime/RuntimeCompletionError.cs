/*
 * A serializable description of a failed runtime operation, typed by an enum-like TErrorEnum and
 * carrying an optional exception, a status code and a message. ToLogMessage formats all of it as
 * readable text.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime {
#region RuntimeCompletionError

public class RuntimeCompletionError<TErrorEnum>  : Serializable where TErrorEnum : IConvertible, IFormattable, IComparable {
#region FIELDS
	private TErrorEnum type;
	private Exception exception;
	private int statusCode;
	private string message;
#endregion

#region CONSTRUCTOR
	public RuntimeCompletionError() { }

	/// <summary>
	/// The message defaults to the type's text, and the exception and status code are left empty.
	/// </summary>
	public RuntimeCompletionError(TErrorEnum type) : this(type, null, 0, type.ToString()) { }

	public RuntimeCompletionError(TErrorEnum type, Exception exception, int statusCode, string message) {
		this.type = type;
		this.exception = exception;
		this.statusCode = statusCode;
		this.message = message;
	}
#endregion

#region PROPERTIES
	public TErrorEnum Type
	{
		get { return type; }
	}

	public Exception Exception
	{
		get { return exception; }
	}
	
	public int StatusCode
	{
		get { return statusCode; }
	}
	
	public string Message
	{
		get { return message; }
		internal set { message = value; }
	}
#endregion
	
#region PUBLIC METHODS
	public string ToLogMessage() {
		// The pooled TextBuilder is turned into a string before the using block disposes it.
		using(var tb = InstanceProvider.Get<TextBuilder>()) {
			tb.Append("Type: ").Append(type.ToString()).AppendLine();
			tb.Append("Message: ").Append(message).AppendLine();
			tb.Append("StatusCode: ").Append(statusCode).AppendLine();

			if (exception != null)
			{
				// Exception details are added only when an exception is present, giving three
				// extra lines.
				tb.Append("EX_HEADER: ").Append(ExceptionUtil.ToHeader(exception)).AppendLine();
				tb.Append("EX_MESSAGE: ").Append(ExceptionUtil.ToMessage(exception, false)).AppendLine();
				tb.Append("EX_STACK: ").Append(ExceptionUtil.ToTrace(exception, false)).AppendLine();
			}

			return tb.ToString();
		}
	}
#endregion

#region ISerializable
	public override void Serialize(Builder builder) {
		// Enum.ToObject requires TErrorEnum to be an actual enum type at run time, which the
		// generic constraints alone do not ensure.
		builder.Write("type", (Enum)Enum.ToObject(typeof(TErrorEnum), this.type));
		// The exception is not serialized, so after a round trip Exception is null.
		builder.Write("message", this.message);
		builder.Write("statusCode", this.statusCode);
	}

	public override void Deserialize(Parser parser) {
		this.type = (TErrorEnum)parser.ReadEnum(typeof(TErrorEnum), "type");
		this.message = parser.ReadString("message", false);
		this.statusCode = parser.ReadInt32("statusCode");
	}
#endregion
}
#endregion
}
