/*
 * Parses an HTTP reply from a communicator's buffered stream into a status code, a message, a
 * header table and a body. Create receives data and reads the status line and then the headers
 * directly from the stream's buffer. Each step gets a few extra Receive calls if its terminating
 * line end has not arrived yet. Create then receives any missing body bytes and copies the body
 * out. Problems are passed to the communicator's RaiseError. The body is kept in responseStream,
 * decompressed when Content-Encoding names gzip, and GetResponseStream gives each caller a new
 * copy of it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Drarorel;
using Drarorel.Framework.Net;
using System.IO;
using Drarorel.Diagnostics;
using Drarorel.Text;
using Drarorel.Utilities;
using Drarorel.Net.Http;
using Drarorel.Collections;
using System.Net;

namespace System.Net
{
    public class HttpWebResponse : IDisposable
    {
        #region Members

        /// <summary>
        /// The number of extra Receive calls allowed when the status line fails to parse, and
        /// separately when the headers fail to parse. Together with the first attempt, each step
        /// gets up to four parses.
        /// </summary>
        private const int maxReadRetries = 3;

        public string message;
        public HttpStatusCode statusCode = HttpStatusCode.OK;
        public BinaryStream responseStream;
        private HeaderTable headers;

        public HttpWebResponse()
        {
            headers = new HeaderTable();
        }

        internal static HttpWebResponse Create(ICommunicator client)
        {
            HttpWebResponse response = new HttpWebResponse();
            BinaryStream netStream = client.GetStream();

            netStream.Reset();
            // When the first Receive returns zero or less, no parsing happens and the response
            // keeps its default OK status with no body.
            int totalbytesRead = client.Receive();
            if (totalbytesRead > 0) {

                bool success = false;

                int readRetry = 0;
                // The parse runs before the counter test. Attempts 1 to 3 each fail and then
                // Receive once more, and the fourth failed parse stops the loop with readRetry at
                // 3.
                while ((success = response.ReadStatusFromStream(netStream)) == false && readRetry++ < maxReadRetries) {
                    client.Receive();

                }

                if (success == false) {
                    client.RaiseError(new HttpException("Could not read http response status!"));
                }

                // Any status other than exactly 200 is reported, including other 2xx codes, and
                // header parsing still follows.
                if (response.statusCode != HttpStatusCode.OK) {
                    client.RaiseError(new HttpException(response.statusCode, "HttpStatus code: " + response.statusCode.ToString() + " ; Message: " + response.message));
                }

                readRetry = 0;
                while ((success = response.ReadHeadersFromStream(netStream)) == false && readRetry++ < maxReadRetries) {
                    client.Receive();
                }


                if (success == false) {
                    client.RaiseError(new HttpException("Could not read http response headers!"));
                }

                //get the content length
                int contentLength = response.headers.ContentLength;

                if (contentLength <= 0) {
                    client.RaiseError(new HttpException("Could not read contentLenght of HttpResponse from http headers!"));
                }

                // Compares the bytes already buffered after the headers with Content-Length. For
                // example, with 100 expected and 60 buffered, it seeks to the end, receives 40
                // more, then moves back to the start of the body so ReadFromStream reads from
                // there.
                int remainingBytes = netStream.Length32 - netStream.Position32;
                if (remainingBytes != contentLength) {
                    int lastCheckedReadPosition = netStream.Position32;
                    netStream.Seek(0, SeekOrigin.End);
                    int bytesToRead = contentLength - remainingBytes;
                    int bytesRead = client.Receive(bytesToRead);

                    if (bytesRead + remainingBytes != contentLength) {
                        client.RaiseError(new ArgumentException("Could not read expected data size of " + contentLength + "! "));
                    }
                    netStream.Position = lastCheckedReadPosition;
                }
                response.ReadFromStream(netStream, contentLength);
            } else {
                client.RaiseError(new HttpException("Could not read response!"));
            }

            return response;
        }

        public int ContentLength { get { return headers.ContentLength; } }
        public HeaderTable Headers { get { return headers; } }

        public HttpStatusCode StatusCode { get { return statusCode; } }

        public string ContentEncoding { get { return headers.ContentEncoding; } }

        #endregion Members

        #region Public - Methods
        /// <summary>
        /// After the first call the field is null, so later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (responseStream != null) {
                responseStream.Dispose();
            }
            responseStream = null;
        }
        /// <summary>
        /// Builds a new stream on every call, so disposing the returned stream leaves
        /// responseStream for this object's Dispose.
        /// </summary>
        public BinaryStream GetResponseStream()
        {
            BinaryStream ret = BinaryStream.GetFactory();
            ret.WriteFrom(responseStream, -1);
            return ret;
        }
        #endregion Public - Methods

        #region Private - Methods

        /// <summary>
        /// For gzip bodies, headers.ContentLength is overwritten with the decompressed length, so
        /// ContentLength afterward reports the size of the body callers actually read.
        /// </summary>
        private void ReadFromStream(BinaryStream stream, int contentLength)
        {
            if (contentLength > 0) {
                responseStream = BinaryStream.GetFactory();
                if (GetHeader("Content-Encoding").Contains("gzip")) {
                    CompressionUtil.Decompress(stream, responseStream, false);
                    responseStream.Position = 0;
                    headers.ContentLength = responseStream.Length32;
                } else {
                    responseStream.WriteFrom(stream, -1);
                    responseStream.Position = 0;
                }
            }
        }

        private void AddHeader(string name, string value)
        {
            if (StringUtil.IsNullOrEmpty(name)) return;
            headers.Add(name.Trim(), value.Trim());
        }
        /// <summary>
        /// Looks up the name lowercased and trimmed. A blank or absent name gives an empty string,
        /// so the gzip test in ReadFromStream sees no encoding when the header is missing.
        /// </summary>
        private string GetHeader(string name)
        {
            if (StringUtil.IsNullOrEmpty(name)) return string.Empty;
            name = name.ToLower().Trim();
            if (!headers.ContainsKey(name)) return string.Empty;
            return headers[name];
        }

        /// <summary>
        /// Scans from the current position for LF bytes. An LF whose byte two positions later is
        /// also an LF marks the blank line that ends the headers, and the position moves just past
        /// it. Header values found along the way are kept in tempHeaders and added to the table
        /// only after that end is found. If it is not found, nothing is stored and the position is
        /// unchanged, so a retry after Receive rescans the same bytes.
        /// </summary>
        private bool ReadHeadersFromStream(BinaryStream stream)
        {
            bool hasReadHeaders = false;
            byte[] buffer = stream.GetBuffer();
            int seg = stream.Position32;

            List<string[]> tempHeaders  = new List<string[]>();
            int contentLen = -1;

            for (int i = stream.Position32; i < stream.Length32; i++) {
                if (buffer[i] == HttpWebRequest.EOL[1]) {
                    if ((stream.Length32 > (i + 2)) && buffer[i + 2] == HttpWebRequest.EOL[1]) {
                        hasReadHeaders = true;
                        stream.Position = i + 3;
                        i = stream.Length32; // exit outer for loop
                    } else {

                        for (int j = seg; j < i; j++) {
                            if (buffer[j] == ':') {
                                string[] header = new string[2];
                                // The value slice runs up to the LF, so it includes the trailing
                                // CR, which Trim removes.
                                header[0] = StringUtil.ToString(buffer, EncodingMode.Ansi, seg, j - seg).Trim();
                                header[1] = StringUtil.ToString(buffer, EncodingMode.Ansi, j + 1, i - j - 1).Trim();



                                //greedy read for content length. content length must be always known when we reach this method as it is nedded for buffers
                                switch (header[0]) {
                                    // Matches only this exact case. A value that is not a number
                                    // throws HttpException instead of calling RaiseError.
                                    case "Content-Length" :
                                        if (int.TryParse(header[1], out contentLen) == false) {
                                            throw new HttpException("Error parsing content length http header!");
                                        }
                                        break;
                                }


                                tempHeaders.Add(header);
                                // Stops at the first colon, so a line such as "X: a:b" gives the
                                // value "a:b".
                                j = i;
                            }
                        }
                        seg = i + 1;
                    }
                }
            }

            if (hasReadHeaders) {
                // Stays -1 when no Content-Length line was parsed, and Create then reports that as
                // an error.
                headers.ContentLength = contentLen;
                foreach (var header in tempHeaders) {
                    AddHeader(header[0], header[1]);

                }
            }

            return hasReadHeaders;



        }
        /// <summary>
        /// Takes the text before the first LF, dropping the byte just before it, and splits it on
        /// spaces. For example, "HTTP/1.1 404 Not Found" gives status 404 and the message "Not
        /// Found". Fewer than three parts returns false so Create can retry. A status that
        /// Enum.Parse rejects is logged and rethrown. The position moves past the LF only on
        /// success.
        /// </summary>
        private bool ReadStatusFromStream(BinaryStream stream)
        {
            byte[] buffer = stream.GetBuffer();
            for (int i = stream.Position32; i < stream.Length32; i++) {
                if (buffer[i] == HttpWebRequest.EOL[1]) {
                    string headerLine = StringUtil.ToString(buffer, EncodingMode.Ansi, stream.Position32, i - stream.Position32 - 1);
                    try {
                        string[] httpHeaders = headerLine.Split(' ');
                        if (httpHeaders == null || httpHeaders.Length < 3) {
                            return false;
                        }

                        statusCode = (HttpStatusCode)Enum.Parse(typeof(HttpStatusCode), httpHeaders[1]);
                        message = String.Join(" ", httpHeaders, 2, httpHeaders.Length - 2);
                        stream.Position = i + 1;
                        return true;
                    } catch (Exception ex) {
                        Logger.WriteError(ex, "HttpResponse.ReadStatus", "Error reading status from data: " + headerLine);
                        throw;
                    }
                }
            }
            return false;
        }
        #endregion Private - Methods

    }
}
