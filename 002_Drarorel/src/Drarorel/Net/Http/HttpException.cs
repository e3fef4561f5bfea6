using System;
using System.Net;

namespace Drarorel.Net.Http
{
	/// <summary>
	/// This class represents an HTTP exception raised by the HTTP server if there is an improper HTTP request.
	/// </summary>
	public class HttpException : Exception
	{
		private HttpStatusCode	statusCode;
		private string			receivedData;
		private bool			serverInvalid;

		public HttpException(string message) : base(message)
		{ }

		public HttpException(string message, Exception innerException) : base(message, innerException)
		{ }

		public HttpException(HttpStatusCode statusCode, string message) : base(message)
		{
			this.statusCode = statusCode;
		}

		public HttpException(HttpStatusCode statusCode, string message, Exception innerException) : base(message, innerException)
		{
			this.statusCode = statusCode;
		}

		/// <summary>
		/// serverInvalid marks that the target server instance can no longer be used, such as after
		/// a failed exchange.
		/// </summary>
		public HttpException(HttpStatusCode statusCode, string message, bool serverInvalid, Exception innerException) : base(message, innerException)
		{
			this.statusCode = statusCode;
			this.serverInvalid = serverInvalid;
		}

		/// <summary>
		/// Status code for a response to an HTTP request that failed validation.
		/// </summary>		
		public HttpStatusCode StatusCode
		{
			get { return this.statusCode; }
		}

		/// <summary>
		/// Received data from the server which have failed validation.
		/// </summary>		
		public string ReceivedData
		{
			get { return this.receivedData; }
		}
		
		/// <summary>
		/// Server instance invalid
		/// </summary>		
		public bool ServerInvalid
		{
			get { return this.serverInvalid; }
			set { this.serverInvalid = value;}
		}
	}
}
