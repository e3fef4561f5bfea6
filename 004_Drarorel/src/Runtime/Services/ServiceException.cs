/*
 * An application exception that also records a ServiceErrorType. Constructors given only a message
 * default the type to Application, the message-parts overload defaults it to GenericError, and one
 * constructor copies both type and message from a ServiceError.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Services {
#region SERVICEEXCEPTION
public sealed class ServiceException : ApplicationException {
#region FIELDS
		private readonly ServiceErrorType type;
#endregion

#region CONSTRUCTOR
		public ServiceException() { }

		public ServiceException(string message) : base(message) {
			this.type = ServiceErrorType.Application;
		}

		public ServiceException(Exception inner, string message) : base(message, inner) {
			this.type = ServiceErrorType.Application;
		}

		/// <summary>
		/// The message parts are joined with no separator, so "a" and "b" give "ab"; a null array
		/// gives an empty message.
		/// </summary>
		public ServiceException(ServiceErrorType type, Exception inner, params string[] messageValues) : base(messageValues == null ? String.Empty : String.Join(String.Empty, messageValues), inner) {
			this.type = type;
		}

		public ServiceException(Exception inner, params string[] messageValues) : this(ServiceErrorType.GenericError, inner, messageValues) { }

		public ServiceException(ServiceError error) : base(Utilities.StringUtil.Empty(error == null ? null : error.Message, String.Empty, false)) {
			// A null error leaves the type at the enum's default value.
			if (error != null) this.type = error.Type;
		}
#endregion
	
#region PROPERTIES
		public ServiceErrorType Type
		{
			get { return type; }
		}
#endregion
}
#endregion
}
