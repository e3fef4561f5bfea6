/*
 * Defines HttpException, which carries an optional HttpStatusCode, and a minimal HttpWebRequest
 * that writes an HTTP/1.1 request by hand onto a communicator's stream. Callers set the method,
 * headers and body, then call GetResponse. It fills in default headers, writes the request line,
 * headers and body, sends them and parses the reply with HttpWebResponse.Create. During that
 * exchange the request is registered with ConnectionManager so a stalled action can time out, and
 * afterward it is always unregistered and the communicator is reset. Socket errors become an
 * HttpException whose status code is chosen from the socket error code.
 */
using Drarorel;
using Drarorel.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Drarorel.Net.Http;
using Drarorel.Diagnostics;
using Drarorel.Net.Sockets.Protocols.Tcp;
using Drarorel.Runtime;
using Drarorel.Framework.Net;

namespace Drarorel.Net.Http
{
    public class HttpException : Exception
    {
        /// <summary>
        /// The message-only constructors leave this at 0, which is not a named HttpStatusCode
        /// value.
        /// </summary>
        HttpStatusCode statusCode;
        public HttpException(string message)
            : base(message)
        {
        }

        public HttpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        public HttpException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            this.statusCode = statusCode;
        }

        public HttpException(HttpStatusCode statusCode, string message, Exception innerException)
            : base(message, innerException)
        {
            this.statusCode = statusCode;
        }


        public HttpStatusCode StatusCode
        {
            get { return statusCode; }
        }
    }

    
}


namespace System.Net
{
    /// <summary>
    /// Does not own its connection: the communicator comes from the caller and is reset, not
    /// disposed, after each GetResponse.
    /// </summary>
    public class HttpWebRequest
    {
        /// <summary>
        /// Sent as the User-Agent only when the caller has not set one. It is a public static
        /// field, so changing it affects every later request.
        /// </summary>
        public static string UserAgentHeader = "UnityWeb 1.0 ( Unity X ) ( XX )";
        internal static readonly byte CR = 0x0D;
        internal static readonly byte LF = 0x0A;
        /// <summary>
        /// The CR LF terminator ends the request line, each header line and the blank line that
        /// closes the headers. HttpWebResponse looks for EOL[1] to find line ends.
        /// </summary>
        internal static readonly byte[] EOL = new byte[] { CR, LF };

        Uri uri;
        string method;
        string protocol;
        byte[] bytes;
        int timeoutMilis;
        /// <summary>
        /// Maps each header name to its values. SetHeader keeps exactly one value per name, and
        /// names are matched case-sensitively, so "host" and "Host" would be stored as two headers.
        /// </summary>
        Dictionary<string, List<string>> headers;
        internal ICommunicator connection;
        bool okResponse;


        private HttpWebRequest()
        {
            method = "GET";
            protocol = "HTTP/1.1";
            headers = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// The target URI is read from the communicator once, here. The timeout is passed to
        /// ConnectionManager on every GetResponse.
        /// </summary>
        public HttpWebRequest(ICommunicator connection, int timeout)
            : this()
        {
            this.connection = connection;
            this.timeoutMilis = timeout;
            this.uri = connection.Uri;
        }

        #region HttpWebRequest Implementation

        public string ContentType
        {
            get { return GetHeader("Content-Type"); }
            set { SetHeader("Content-Type", value); }
        }

        public string UserAgent
        {
            get { return GetHeader("User-Agent"); }
            set { SetHeader("User-Agent", value); }
        }

        /// <summary>
        /// Should be GET or POST
        /// </summary>
        public string Method
        {
            get { return method; }
            set { method = value; }
        }

        /// <summary>
        /// Reads true only when Accept-Encoding equals gzip according to StringUtil.IsEquals.
        /// Setting false removes the header entirely rather than blanking it.
        /// </summary>
        public bool AcceptGzip
        {
            get
            {
                return StringUtil.IsEquals(GetHeader("Accept-Encoding"), "gzip");
            }
            set
            {
                if (value)
                {
                    SetHeader("Accept-Encoding", "gzip"); ;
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

        /// <summary>
        /// Defaults are applied only where the caller left a header empty, except Content-Length
        /// and Host, which are always overwritten. An empty body leaves any Content-Length set
        /// earlier unchanged.
        /// </summary>
        public HttpWebResponse GetResponse()
        {
            if ((bytes != null) && (bytes.Length > 0))
            {
                SetHeader("Content-Length", bytes.Length.ToString());
            }

            if (StringUtil.IsNullOrEmpty(GetHeader("User-Agent")))
            {
                SetHeader("User-Agent", UserAgentHeader);
            }
            if (StringUtil.IsNullOrEmpty(GetHeader("Connection")))
            {
                SetHeader("Connection", "Keep-Alive");
            }


            SetHeader("Host", uri.Host);

            string uriString = uri.ToString();
            // A testOK header is removed here and never sent. It rewrites the path: /events/
            // becomes /ping/, otherwise ping/ is appended, so a path ending in /api/ becomes
            // /api/ping/.
            if (headers.ContainsKey("testOK"))
            {
                headers.Remove("testOK");
                uriString = (uriString.Contains("/events/")) ? uriString.Replace("/events/", "/ping/") : (uriString + "ping/");
            }

            return GetResponseInternal(uriString);
        }

        /// <summary>
        /// Returns the first value, or an empty string for a blank or absent name, so callers
        /// cannot tell an absent header from an empty one.
        /// </summary>
        public string GetHeader(string name)
        {
            if (StringUtil.IsNullOrEmpty(name)) return string.Empty;
            name = name.Trim();
            if (!headers.ContainsKey(name)) return string.Empty;
            return headers[name][0];
        }

        /// <summary>
        /// Replaces any existing values with the single trimmed value. A null value is stored as an
        /// empty string, and a blank name is ignored.
        /// </summary>
        public void SetHeader(string name, string value)
        {
            if (StringUtil.IsNullOrEmpty(name)) return;
            name = name.Trim();
            value = (value ?? string.Empty).Trim();

            if (!headers.ContainsKey(name))
            {
                headers[name] = new List<string>();
            }

            headers[name].Clear();
            headers[name].TrimExcess();
            headers[name].Add(value);
        }


        public void RemoveHeader(string name)
        {
            if (StringUtil.IsNullOrEmpty(name)) return;
            name = name.Trim();
            headers.Remove(name);
        }

        #region GetRequestStream
        /// <summary>
        /// Stores a reference to the array, not a copy, so changes made to it before GetResponse
        /// are what gets sent.
        /// </summary>
        public void Write(byte[] inputBytes)
        {
            this.bytes = inputBytes;
        }
        #endregion

        #endregion

        #region Private - Methods

        /// <summary>
        /// OnBeginAction starts the timeout clock before anything is written. The finally block
        /// removes the monitor entry and resets the communicator on every path. Only
        /// SocketException is translated; any other exception passes through unchanged.
        /// </summary>
        private HttpWebResponse GetResponseInternal(string httpUri)
        {
            try
            {

                ConnectionManager.OnBeginAction(connection, timeoutMilis);
                WriteToStream(connection.GetStream(), httpUri);

                connection.Send();

                return HttpWebResponse.Create(connection);

            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw TranslateException(ex);
            }
            finally
            {
                ConnectionManager.OnEndAction(connection);
                connection.Reset();
            }
        }

        /// <summary>
        /// Codes 10057 and 10038 map to ResetContent, 10060 maps to RequestTimeout, and every other
        /// code maps to NotFound. The socket exception is always kept as InnerException.
        /// </summary>
        private HttpException TranslateException(System.Net.Sockets.SocketException socketException)
        {
            switch (socketException.ErrorCode)
            {
                case 10057:// Socket is not connected.
                case 10038:
                    return new HttpException(HttpStatusCode.ResetContent, socketException.Message, socketException);
                case 10060:// connection timed out.
                    return new HttpException(HttpStatusCode.RequestTimeout, socketException.Message, socketException);
            }
            return new HttpException(HttpStatusCode.NotFound, socketException.Message, socketException);
        }

        /// <summary>
        /// Writes the method in upper case. Header lines are written as name:value with no space
        /// after the colon. The request line, names and values are ASCII-encoded, so non-ASCII
        /// characters become '?'.
        /// </summary>
        private void WriteToStream(BinaryStream outputStream, string httpUri)
        {

            System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(outputStream);
            binaryWriter.Write(System.Text.Encoding.ASCII.GetBytes(method.ToUpper() + " " + httpUri + " " + protocol));
            binaryWriter.Write(EOL);
            foreach (var header in headers.Keys)
            {
                foreach (var value in headers[header])
                {
                    binaryWriter.Write(Encoding.ASCII.GetBytes(header));
                    binaryWriter.Write(':');
                    binaryWriter.Write(Encoding.ASCII.GetBytes(value));
                    binaryWriter.Write(EOL);
                }
            }
            binaryWriter.Write(EOL);
            if ((bytes != null) && (bytes.Length > 0))
            {
                binaryWriter.Write(bytes);
            }
            binaryWriter.Flush();
            outputStream.Flush();
        }
        #endregion


        public void Abort()
        {
        }
    }
}
