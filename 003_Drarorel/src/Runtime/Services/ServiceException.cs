using System;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Services
{
	/// <summary>
	/// This class provides more specific exception if a service error occurs.
	/// The type of service errors are defined in Drarorel.Runtime.Services.ServiceErrorType enumeration.
	/// </summary>
	public sealed class ServiceException : ApplicationException
	{
		/// <summary>
		/// Left at its default value by the parameterless constructor.
		/// </summary>
		private readonly ServiceErrorType type;

		public ServiceException()
		{
		}

		public ServiceException(String message) : base(message)
		{
			type = ServiceErrorType.Application;
		}

		public ServiceException(Exception inner, String message) : base(message, inner)
		{
			type = ServiceErrorType.Application;
		}

		/// <summary>
		/// Message parts are joined with no separator; a null array yields an empty message.
		/// </summary>
		public ServiceException(ServiceErrorType type, Exception inner, params String[] messageValues)
			: base(messageValues != null ? String.Join(String.Empty, messageValues) : String.Empty, inner)
		{
			this.type = type;
		}

		/// <summary>
		/// Without an explicit type, wrapped failures are classed as Application.
		/// </summary>
		public ServiceException(Exception inner, params String[] messageValues)
			: this(ServiceErrorType.Application, inner, messageValues)
		{
		}

		public ServiceException(ServiceError error)
			: base(StringUtil.Empty(error != null ? error.Message : null))
		{
			// A null error gives an empty message and leaves the type at its default.
			if (error != null)
			{
				type = error.Type;
			}
		}

		public ServiceErrorType Type
		{
			get { return type; }
		}
	}
}
