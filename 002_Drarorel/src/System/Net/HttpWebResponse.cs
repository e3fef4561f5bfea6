/*
 * Parses an HTTP response, either from a buffered BinaryStream or, for an IHttpsCommunicator,
 * straight from a TLS stream. Create chooses the path. The buffered path parses the status line
 * and headers out of the receive buffer, calling client.Receive again when a parse comes up short,
 * and then copies or decompresses the body. The secure path reads the status line and headers byte
 * by byte and then reads exactly ContentLength bytes through ReadRaw. Both paths report failures
 * through client.RaiseError with rethrow set and store the body in responseStream, which
 * GetResponseStream copies out.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Communication;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Net.Http;
using Drarorel.Utilities;
using Drarorel.Framework.Net;

#endregion

namespace System.Net
{
  public class HttpWebResponse : IDisposable
    {
        /// <summary>
        /// A short read is retried this many times. The loop tests retry++ &lt; 3, so a parse gets
        /// at most four attempts with three further Receive calls between them.
        /// </summary>
        private const int maxReadRetries = 3;
        internal const byte CR = (byte)'\r';
        internal const byte LF = (byte)'\n';

        public string message;
        public HttpStatusCode statusCode = HttpStatusCode.OK;
        public BinaryStream responseStream;
        HeaderTable headers;

		public HttpWebResponse ()
		{
			headers = new HeaderTable ();
		}

        /// <summary>
        /// Reads into the client's BinaryStream. When fallbackData is given, it also keeps the
        /// longest text snapshot of that buffer and stores it under key "76" in the finally block,
        /// even when parsing throws.
        /// </summary>
        internal static HttpWebResponse Create(Drarorel.Framework.Net.ICommunicator client, ConnectionFallbackData fallbackData)
        {
            if (client is Drarorel.Framework.Net.IHttpsCommunicator)
                return CreateSecure(client, fallbackData);

            HttpWebResponse response = new HttpWebResponse();

            var stream = client.GetStream() as BinaryStream;
            stream.Reset();
            string received = string.Empty;
            try
            {

                if (client.Receive(-1) > 0)
                {
                    if (fallbackData != null)
                        received = stream.ToString();

                    string logData = null;

                    bool readStatusComplete = false;
                    int retry = 0;
                    // Each failed parse leaves the stream position untouched, so after Receive
                    // appends more bytes the next attempt starts again at the status line.
                    while (!(readStatusComplete = response.ReadStatusFromStream(stream)) && retry++ < maxReadRetries)
                    {
                        if (fallbackData != null)
                        {
                            logData = stream.ToString();
                            if (StringUtil.IsNotNullOrEmpty(logData) && StringUtil.IsNotNullOrEmpty(received) && logData.Length > received.Length)
                                received = logData;
                        }
                        client.Receive(-1);
                    }

                    if (fallbackData != null)
                    {
                        logData = stream.ToString();
                        if (StringUtil.IsNotNullOrEmpty(logData) && StringUtil.IsNotNullOrEmpty(received) && logData.Length > received.Length)
                            received = logData;
                    }

                    if (!readStatusComplete)
                        client.RaiseError(new HttpException("Could not read http response status!"), true);
          


                    // For these two codes only the headers are read and the response is returned
                    // without a body.
                    if (response.statusCode == HttpStatusCode.Found || response.statusCode == HttpStatusCode.NotModified)
                    {
                        // read until EOL * 2
                        retry = 0;
                        while (!(readStatusComplete = response.ReadHeadersFromStream(stream)) && retry++ < maxReadRetries)
                            client.Receive(-1);

                        if (!readStatusComplete)
                            client.RaiseError(new HttpException(response.statusCode, "Could not read http response headers!"), true);
                        else
                            return response;
                    }



                    if (response.statusCode != HttpStatusCode.OK)
                    {
                        client.RaiseError(new HttpException(response.statusCode, "Did not receive HttpStatusCode.OK! HttpStatus code: " + response.statusCode + " ; Response Message: " + response.message), true);
                        // throw exception
                    }
      
                    retry = 0;
                    while (!(readStatusComplete = response.ReadHeadersFromStream(stream)) && retry++ < maxReadRetries)
                        client.Receive(-1);

                    if (!readStatusComplete)
                        client.RaiseError(new HttpException(response.statusCode, "Could not read http response headers!"), true);




                    int len = response.headers.ContentLength;

                    if (len <= 0)
                        client.RaiseError(new HttpException(response.statusCode, "Could not read contentLenght of HttpResponse from http headers!"), true);


                    // read rest of data
                    long unreadSize = stream.Length - stream.Position;
                    if (unreadSize != len)
                    {
                        long ulen = len - unreadSize;
                        long readingPos = stream.Position;
                        stream.Seek(0, SeekOrigin.End);
                        if (client.Receive(ulen) + unreadSize != len)
                            client.RaiseError(new ArgumentException("Could not read expected data size of " + len + "! "), true);
                        stream.Position = readingPos;
                    }

                    // Starts at the position left by ReadHeadersFromStream, which is the first
                    // body byte.
                    response.ReadFromStream(stream, len);
                }
                else
                    client.RaiseError(new HttpException("Could not read response!"), true);
            }
            finally
            {
                if (fallbackData != null)
                    fallbackData.Add("76", received);
            }

            return response;
        }

        /// <summary>
        /// A forceReadRawContentLength other than -1 makes ReadPayload read exactly that many
        /// bytes, whatever the headers or status say.
        /// </summary>
        private static HttpWebResponse CreateSecure(Drarorel.Framework.Net.ICommunicator client, ConnectionFallbackData fallbackData, int forceReadRawContentLength = -1)
        {
            Stream stream = client.GetStream();

            string pfx = string.Empty;
            string rawStatus = string.Empty;
            int status;
            try
            {
                pfx = ReadTo(stream, (byte)' ');
                // Left untrimmed so the code can tell whether the read stopped at a space or at
                // the line end. For "HTTP/1.1 200 OK\r\n", pfx is "HTTP/1.1" and rawStatus is
                // "200". For "HTTP/1.1 200\r\n", rawStatus is "200\r", which int.TryParse still
                // accepts as trailing whitespace.
                rawStatus = NoTrimReadTo(stream, (byte)' ', (byte)'\n');
            }
            catch (Exception e)
            {
                client.RaiseError(e, true);
            }

            if (string.IsNullOrEmpty(pfx) || !int.TryParse(rawStatus, out status))
            {
                client.RaiseError(new HttpException("Could not read http response status!"), true);
                return null;
            }

			var response = new HttpWebResponse ();
			response.statusCode = (HttpStatusCode)status;

            string rem = string.Empty;
            // When rawStatus ends in a digit, the read stopped at a space, so the reason phrase
            // ("OK") is consumed up to '\n' and the headers start on the next line. A trailing CR
            // or LF means the line is already finished.
            if (rawStatus.Length > 0 && (rawStatus[rawStatus.Length - 1] != LF && rawStatus[rawStatus.Length - 1] != CR))
                rem = ReadTo(stream, (byte)'\n');
            else
                rem = string.Empty;

            response.ReadHeaders(stream);


            bool hasPayload = response.ReadPayload(client, stream, forceReadRawContentLength);

            return response;
        }

        /// <summary>
        /// Reads one byte at a time until the blocker or end of stream. The blocker is consumed but
        /// not returned, and the bytes are converted as ASCII and trimmed; at end of stream it
        /// returns what was read, possibly an empty string.
        /// </summary>
        public static string ReadTo(System.IO.Stream stream, byte blocker)
        {
            using (MemoryStream target = new MemoryStream())
            {
                for (int nextByte = stream.ReadByte(); nextByte != blocker && nextByte != -1; nextByte = stream.ReadByte())
                    target.WriteByte((byte)nextByte);
                return target.ToArray().AsciiToString().Trim();
            }
        }
        public static string ReadTo(System.IO.Stream stream, byte blocker1, byte blocker2)
        {
            using (MemoryStream target = new MemoryStream())
            {
                for (int nextByte = stream.ReadByte(); nextByte != blocker1 && nextByte != blocker2 && nextByte != -1; nextByte = stream.ReadByte())
                    target.WriteByte((byte)nextByte);
                return target.ToArray().AsciiToString().Trim();
            }
        }
        public static string NoTrimReadTo(System.IO.Stream stream, byte blocker1, byte blocker2)
        {
            using (MemoryStream target = new MemoryStream())
            {
                for (int nextByte = stream.ReadByte(); nextByte != blocker1 && nextByte != blocker2 && nextByte != -1; nextByte = stream.ReadByte())
                    target.WriteByte((byte)nextByte);
                return target.ToArray().AsciiToString();
            }
        }

        protected void ReadHeaders(Stream stream)
        {
            // A blank line ("\r" before '\n') trims to empty and ends the loop, as does end of
            // stream. The value is read up to '\n' only, so values that contain ':' stay whole.
            for (string name = ReadTo(stream, (byte)':', (byte)'\n').Trim(); name != string.Empty; name = ReadTo(stream, (byte)':', (byte)'\n'))
            {
                string value = ReadTo(stream, (byte)'\n');
                AddHeader(name, value);
            }
        }

        protected bool ReadPayload(Drarorel.Framework.Net.ICommunicator client, Stream stream, int forceReadRawContentLength)
        {
            if (forceReadRawContentLength != -1)
            {
                ReadRaw(client, stream, forceReadRawContentLength);
                return true;
            }

            // 1xx, 204, 304 and 302 responses are treated as having no body; any other code needs
            // a positive ContentLength.
            int code = (int)statusCode;
            if ((code >= 100 && code < 200) || code == (int)HttpStatusCode.NoContent || code == (int)HttpStatusCode.NotModified || code == (int)HttpStatusCode.Found)
                return true;
      
            if (ContentLength > 0)
                ReadRaw(client, stream, ContentLength);
            else
                client.RaiseError(new HttpException("Could not read contentLenght of HttpResponse from http headers!"), true);

            return true;
        }

        internal void ReadRaw(Drarorel.Framework.Net.ICommunicator client, Stream stream, int contentLength)
        {
            responseStream = BinaryStream.GetFactory();
            responseStream.EnsureCapacity(contentLength);
  
            using (var tempReadStream = BinaryStream.GetFactory()) 
            {
                tempReadStream.EnsureCapacity(contentLength);
        
                while (contentLength > 0)
                {
                    do
                    {
                        // Each read is capped by both the bytes still expected and the free
                        // capacity of the temporary buffer, and the data is appended after the
                        // bytes already read. A read that returns zero or less is reported as a
                        // failure.
                        int count = stream.Read(tempReadStream.GetBuffer(), tempReadStream.Length32, Math.Min(contentLength, tempReadStream.Capacity32 - tempReadStream.Length32));
                        if (count <= 0)
                            client.RaiseError(new HttpException("Could not read response data!"), true);

                        tempReadStream.Length32 += count;
                        contentLength -= count;
                    } while (contentLength > 0);
                }
     
                tempReadStream.Position32 = 0;
                // GetHeader lowercases the name before the lookup. A gzip body is decompressed and
                // ContentLength is replaced with the decompressed size; any other body is copied
                // unchanged.
                if (GetHeader("Content-Encoding").Contains("gzip"))
                {
                    CompressionUtil.Decompress(tempReadStream, responseStream, false);
                    responseStream.Position = 0;
                    headers.ContentLength = responseStream.Length32;
                }
                else
                    responseStream.WriteFrom(tempReadStream, -1);
            }
        }

        protected void ReadUnknownSize(Drarorel.Framework.Net.ICommunicator client, Stream stream)
        { }

        public int ContentLength { get { return headers.ContentLength; } }
        public HeaderTable Headers { get { return headers; } }

        public HttpStatusCode StatusCode { get { return statusCode; } }

        public string ContentEncoding { get { return headers.ContentEncoding; } }

        public void Dispose()
        {
            if (null != responseStream) responseStream.Dispose();
            responseStream = null;
        }

        public BinaryStream GetResponseStream()
        {
            // this gets disposed after the assembly process on the outside
            var stream = BinaryStream.GetFactory();
      
            if (null != responseStream) stream.WriteFrom(responseStream, -1);
            return stream;
        }
      
        /// <summary>
        /// Does nothing for a non-positive length, leaving responseStream null, so
        /// GetResponseStream then returns an empty stream.
        /// </summary>
        private void ReadFromStream(BinaryStream stream, int contentLength)
        {
            if (contentLength > 0) 
            {
                responseStream = BinaryStream.GetFactory();
                if (GetHeader("Content-Encoding").Contains("gzip"))
                {
                    CompressionUtil.Decompress(stream, responseStream, false);
                    responseStream.Position = 0;
                    headers.ContentLength = responseStream.Length32;
                }
                else
                    responseStream.Write(stream.GetBuffer(), stream.Position32, contentLength); // the body after the headers; this gets disposed from outide the request assembly process.
            }
        }

        ///////////////////////////////////////////////////////////////////
        // private functions

        private void AddHeader(string name, string value)
        {
            if (StringUtil.IsNullOrEmpty(name))
                return;
            headers.Add(name.Trim(), value.Trim());
        }
        /// <summary>
        /// Empty or missing names give an empty string rather than null, so callers can call
        /// Contains on the result directly.
        /// </summary>
        private string GetHeader(string name)
        {
            if (StringUtil.IsNullOrEmpty(name))
                return string.Empty;
            else 
                name = name.ToLower().Trim();

            if (!headers.ContainsKey(name))
                return string.Empty;
            else
                return headers[name];
        }

        /// <summary>
        /// Scans from the current position to the end of the buffered data, splitting each line at
        /// its first ':'. Headers are committed, and the position moved past the blank line, only
        /// when the end of the header block is found; otherwise nothing changes and false is
        /// returned, so a later call can parse the same bytes again.
        /// </summary>
        private bool ReadHeadersFromStream(BinaryStream stream)
        {
            bool isContentStart = false;
            byte[] buffer = stream.GetBuffer();
            int position = stream.Position32;

            var headerLines = new List<string[]>();

            int contentLength = -1;

            for (int i = stream.Position32; i < stream.Length32; i++)
            {
                if (buffer[i] == HttpWebRequest.EOL[1])
                {
                    // end of line found, start parsing
                    for (int p = position; p < i; p++)
                    {
                        // look for ':'
                        if (buffer[p] == (byte)':') 
                        {
                            var headerLine = new string[2];
                            
                            headerLine[0] = StringUtil.ToString(buffer, EncodingMode.Ansi, position, p - position ).Trim();
                            headerLine[1] = StringUtil.ToString(buffer, EncodingMode.Ansi, p + 1, i - p - 1).Trim();

                            switch (headerLine[0])
                            {
                                case "Content-Length":
                                    // Only the exact spelling "Content-Length" is matched; a value
                                    // that is not an integer throws instead of returning false.
                                    if (!int.TryParse(headerLine[1], out contentLength))
                                        throw new HttpException("Error parsing content length http header!");
                                    break;
                    
                            }

                            headerLines.Add(headerLine);

                            // Setting p to i ends the inner scan, so later ':' characters stay in
                            // the value; "Host: a:80" gives name "Host" and value "a:80".
                            p = i;
                        }                        
                    }

                    position = i + 1;
                    // The header block ends when the byte two past this line end is another
                    // HttpWebRequest.EOL[1], meaning the next line holds one byte before its end.
                    // The body then begins at i + 3.
                    if (stream.Length32 > i + 2 && buffer[i + 2] == HttpWebRequest.EOL[1])
                    {
                        isContentStart = true;
                        stream.Position32 = i + 3;
                        i = stream.Length32; // break outer for
                    }
                }
            }


            if (isContentStart) 
            {
                headers.ContentLength = contentLength;
                foreach (var headerLine in headerLines)
                    AddHeader(headerLine[0], headerLine[1]);
            }

            return isContentStart;
        }

        /// <summary>
        /// Returns false when no complete line is buffered yet. The line excludes the byte just
        /// before EOL[1] and is split on spaces, so a line with fewer than three parts returns
        /// false. Enum.Parse accepts the numeric code ("200") as well as a member name, and any
        /// parse error is logged and rethrown.
        /// </summary>
        private bool ReadStatusFromStream(BinaryStream stream)
        {

            byte[] buffer = stream.GetBuffer();
            for (int i = stream.Position32; i < stream.Length32; i++)
            {
                if (buffer[i] == HttpWebRequest.EOL[1])
                {
                    // end of line found, determine http version and statuscode

                    string line = StringUtil.ToString(buffer, EncodingMode.Ansi, stream.Position32, i - stream.Position32 - 1);
                    try 
                    { 
                        var arr = line.Split(' ');

                        if (arr == null || arr.Length < 3)
                            return false;

                        statusCode = (HttpStatusCode)Enum.Parse(typeof(HttpStatusCode), arr[1]);

                        message = string.Join(" ", arr, 2, arr.Length - 2);
                        // Moves past the status line so ReadHeadersFromStream starts at the first
                        // header.
                        stream.Position = i + 1;
                        return true;
                    }
                    catch(Exception e)
                    {
                        Logger.WriteError(e, "HttpResponse.ReadStatus", "Error reading status from data: " + line);
                        throw;
                    }
                }

            }

            return false;
          }
        }


    
}
