/*
 * Writes an HTTP/1.1 request by hand onto an ICommunicator's stream and hands the reply to
 * HttpWebResponse.Create. Callers set headers, Method and the body (through Write) first.
 * GetResponse or GetResponseUrl then fills in Content-Length, User-Agent, Connection and Host,
 * writes everything, and sends. Each send is bracketed by ConnectionManager.OnBeginAction and
 * OnEndAction, and the connection is Reset afterwards.
 */
using System;

using System.Collections.Generic;
using System.Text;

using System.IO;

using Drarorel.Collections;
using Drarorel.Framework.Net;
using Drarorel.Net.Http;
using Drarorel.Utilities;

namespace System.Net
{
	public class HttpWebRequest
	{
		/// <summary>
		/// Used only when the request has no User-Agent. Because it is a mutable static, changing
		/// it affects every later request.
		/// </summary>
		public static string UserAgentHeader = "Unity 5.X";

		#region Constants
		internal static readonly byte CR = 0x0D;
		internal static readonly byte LF = 0x0A;
		internal static readonly byte[] EOL = new byte[] {CR, LF};
		#endregion

		#region Fields
		private Uri uri;
		private string method;
		private string protocol;

		private byte[] bytes;

		private int timeoutMilis;

		/// <summary>
		/// Names are trimmed and matched with the default case-sensitive comparer, so names that
		/// differ only in case are separate headers.
		/// </summary>
		private Dictionary<string, List<string>> headers;
		
		internal ICommunicator connection;
		#endregion

		#region Constructors
		private HttpWebRequest()
		{
			method = "GET";
			protocol = "HTTP/1.1";
                        
			headers = new Dictionary<string, List<string>>();
		}

		public HttpWebRequest(ICommunicator connection, int timeout) : this()
		{
			this.connection = connection;
			this.timeoutMilis = timeout;
			// Host and the request target come from this copy of the communicator's URI, which
			// CreateRequest may rewrite through the internal setter.
			this.uri = new Uri(connection.Uri.ToString());
		}
		#endregion

		#region Properties
		public String ContentType
		{
			get
			{
				return GetHeader("Content-Type");
			}
			set
			{
				SetHeader("Content-Type", value);
			}
		}

		public String UserAgent
		{
			get
			{
				return GetHeader("User-Agent");
			}
			set
			{
				SetHeader("User-Agent", value);
			}
		}

		public String Method
		{
			get { return this.method; }
			set { this.method = value; }
		}

		public bool AcceptGzip
		{
			get
			{
				return StringUtil.IsEquals(GetHeader("Accept-Encoding"), "gzip", true);
			}
			set
			{
				if (value)
				{
					SetHeader("Accept-Encoding", "gzip");
				}
				else
				{
					RemoveHeader("Accept-Encoding");
				}
			}
		}

		public int TimeoutMilis
		{
			get { return timeoutMilis; }
			set { timeoutMilis = value; }
		}

		public Uri Uri
		{
			get { return this.uri; }
			internal set { uri = value;	}
		}

		#endregion

		#region Methods
		public HttpWebResponse GetResponse(Drarorel.Communication.ConnectionFallbackData fallbackData)
		{
			// Writes the absolute URI in the request line, while GetResponseUrl writes only the
			// path and query and passes no fallback data.
			return GetResponseInternal(uri.ToString(), fallbackData);
		}

		public HttpWebResponse GetResponseUrl()
		{
			return GetResponseInternal(uri.PathAndQuery, null);
		}

		private String GetHeader(string name)
		{
			if (StringUtil.IsNullOrEmpty(name))
			{
				return string.Empty;
			}

			name = name.Trim();

			if (!headers.ContainsKey(name))
			{
				return string.Empty;
			}

			// Returns only the first stored value; a missing or empty name gives an empty string,
			// never null.
			return headers[name][0];
		}

		public void SetHeader(string name, string value)
		{
			if (StringUtil.IsNullOrEmpty(name))
			{
				return;
			}

			name = name.Trim();
			// A null value is stored as an empty string, and any earlier values for the name are
			// discarded.
			value = (value ?? string.Empty).Trim();

			if (!headers.ContainsKey(name))
			{
				headers[name] = new List<string>();
			}

			headers[name].Clear();
			headers[name].TrimExcess();
			headers[name].Add(value);
		}

		private void RemoveHeader(string name)
		{
			if (StringUtil.IsNullOrEmpty(name))
			{
				return;
			}

			name = name.Trim();

			headers.Remove(name);
		}

		public void Write(byte[] inputBytes)
		{
			bytes = inputBytes;
		}

		private HttpWebResponse GetResponseInternal(string httpUri, Drarorel.Communication.ConnectionFallbackData fallbackData)
		{
			if (bytes != null && bytes.Length > 0)
			{
				SetHeader("Content-Length", bytes.Length.ToString());
			}

			// user-agent
			if (StringUtil.IsNullOrEmpty(GetHeader("User-Agent")))
			{
				SetHeader("User-Agent", UserAgentHeader);
			}

			// connection
			if (StringUtil.IsNullOrEmpty(GetHeader("Connection")))
			{
				SetHeader("Connection", "Keep-Alive");
			}

			// host
			SetHeader("Host", uri.Host);
			
			try
			{
				Drarorel.Net.Http.ConnectionManager.OnBeginAction(connection, timeoutMilis);
				WriteToStream(connection.GetStream(), httpUri);
				connection.Send();
				
				return HttpWebResponse.Create(connection, fallbackData);
			}
			catch (System.Net.Sockets.SocketException e)
			{
				throw TranslateException(e);
			}
			catch (Exception)
			{
				// A non-socket failure marks Error as Fault unless another error is already
				// recorded. Socket exceptions skip this step and are translated instead.
				if (connection.Error == System.Net.Sockets.SocketError.Success)
				{
					connection.Error = System.Net.Sockets.SocketError.Fault;
				}
				
				throw;
			}
			finally
			{
				Drarorel.Net.Http.ConnectionManager.OnEndAction(connection);
				// Runs on success and on failure, so the connection is Reset after every exchange.
				connection.Reset();
			}
		}

		private HttpException TranslateException(System.Net.Sockets.SocketException socketException)
		{
			// Socket error codes that are not listed become NotFound.
			switch (socketException.ErrorCode)
			{
				case 10060:
					return new HttpException(HttpStatusCode.RequestTimeout, socketException.Message, socketException);
				case 10057:
					return new HttpException(HttpStatusCode.ResetContent, socketException.Message, socketException);
				case 10038: // socket operation on nonsocket
					return new HttpException(HttpStatusCode.ResetContent, socketException.Message, socketException);
				default:
					return new HttpException(HttpStatusCode.NotFound, socketException.Message, socketException);
			}
		}

		private void WriteToStream(Stream outputStream, string httpUri)
		{
			BinaryWriter streamWriter = new BinaryWriter(outputStream);

			// method
			streamWriter.Write(Encoding.ASCII.GetBytes(method.ToUpper() + " " + httpUri + " " + protocol));
			streamWriter.Write(EOL);

			// headers
			foreach (string header in headers.Keys)
			{
				foreach (string value in headers[header])
				{
					streamWriter.Write(Encoding.ASCII.GetBytes(header));
					// Each header is written as name:value with no space, one line per stored
					// value.
					streamWriter.Write(':');
					streamWriter.Write(Encoding.ASCII.GetBytes(value));
					streamWriter.Write(EOL);
				}
			}

			// empty line after the headers
			streamWriter.Write(EOL);

			// content
			if (bytes != null && bytes.Length > 0)
			{
				streamWriter.Write(bytes);
			}

			streamWriter.Flush();
		}
		#endregion

		#region Not implemented Members
		public void Abort()
		{}

		#endregion
	}
}
