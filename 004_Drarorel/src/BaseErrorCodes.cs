/*
 * Shared string error codes, grouped by request, response and transport failures. Each value is
 * the constant's name with hyphens in place of underscores, so codes can be compared as plain
 * strings.
 */
namespace Drarorel
{
	public class BaseErrorCodes
	{
		#region Request error codes

		/// <summary>
		/// Consts are compiled into the code that uses them, so changing a value requires
		/// rebuilding those callers.
		/// </summary>
		public const string REQUEST_TIMEOUT		= "REQUEST-TIMEOUT";
		public const string UNDEFINED			= "UNDEFINED";
		public const string REQUEST_PARSE		= "REQUEST-PARSE";					// when reading command and headers
		public const string REQUEST_METHOD_EMPTY= "REQUEST-METHOD-EMPTY";
		public const string REQUEST_STREAM_EMPTY= "REQUEST-STREAM-EMPTY";
		public const string REQUEST_IN_OFFLINE	= "REQUEST-IN-OFFLINE";				// In case of when current instance is in offline state, and there is a request

		public const string PERMISSION_DENIED = "PERMISSION-DENIED";
		public const string PROTOCOL_VERSION_NOT_SUPPORTED = "PROTOCOL-VERSION-NOT-SUPPORTED";

		/// <summary>
		/// Service and session codes use their own prefixes rather than REQUEST.
		/// </summary>
		public const string SERVICE_COMPILER	= "SERVICE-COMPILER";
		public const string SERVICE_NAME_ALREADY_REGISTERED= "SERVICE-NAME-ALREADY-REGISTERED";
		public const string SERVICE_ALREADY_REGISTERED = "SERVICE-ALREADY-REGISTERED";

		public const string SESSION_REQUIRED	= "SESSION-REQUIRED";
		public const string SESSION_BAD			= "SESSION-BAD";
		public const string SESSION_EXPIRE_OUT_OF_RANGE = "SESSION-EXPIRE-OUT-OF-RANGE";
		public const string SESSION_COMET_IS_INVALID = "SESSION-COMET-IS-INVALID";

		#endregion

		#region Response error codes

		public const string RESPONSE_EMPTY		= "RESPONSE-EMPTY";
		public const string RESPONSE_PARSE		= "RESPONSE-PARSE";
		public const string RESPONSE_CODE		= "RESPONSE-CODE";					// code from Response not between Ok and Successfull.

		#endregion

		#region Network [Transport] error codes

		/// <summary>
		/// Transport codes name only the layer, HTTP or SOCKET, with no further detail.
		/// </summary>
		public const string HTTP				= "HTTP";
		public const string SOCKET				= "SOCKET";

		#endregion
	}
}
