/*
 * Sends service requests to servers or gateway endpoints and turns the replies into typed
 * responses. A call first goes through CreateRequest, which serializes the parameters or takes
 * preset bytes, writes the headers and compresses large bodies. Invoke then sends it through the
 * communication provider that is resolved once in the static constructor. For OK replies,
 * CreateResponse reads the in-body headers, decrypts and decompresses, and logging brackets the
 * whole round trip. The typed GetResponse and GetEventResponse wrappers deserialize the body or
 * return an error response, while the GetServerOKResponse probes reduce a call to its status code.
 */
using System;
using System.Net;
using Drarorel.Runtime.Services;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Net;
using Drarorel.Statistics;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Runtime;
using Drarorel.Net.Servers.Endpoint;

namespace Drarorel.Utilities
{
    internal static class ServiceUtil
    {
        /// <summary>
        /// This is resolved once in the static constructor, and Invoke sends requests through it.
        /// </summary>
        private static readonly ICommunicationProvider provider;

        static ServiceUtil()
        {
            ServiceUtil.provider = InstanceProvider.Get<ICommunicationProvider>();
        }

        /// <summary>
        /// Runs one round trip: build the request bytes, log the start with the sent and
        /// pre-compression sizes, invoke, and post-process the reply only when it is OK. message
        /// starts as Message.Empty, so the end log still has a stream to report when an earlier
        /// step throws.
        /// </summary>
        private static Message GetResponse(IServer server, CustomTable parameters, HeaderTable headers, ServiceRequest request)
        {
            Stopwatch stopwatch = Stopwatch.Start();
            Message message = Message.Empty;

            try
            {
                int bytesLengthOriginal;
                // bytesLengthOriginal is the header-plus-body size before compression, and it is
                // logged beside the length actually sent.
                byte[] inputBytes = ServiceUtil.CreateRequest(headers, request, parameters, out bytesLengthOriginal);
                Logger.WriteMethodStart(headers.ServiceMethod, server.Uri, headers, request, (inputBytes != null ? inputBytes.Length : 0), bytesLengthOriginal, LogOutputFlags.None);

                message = ServiceUtil.Invoke(server, headers, inputBytes);
                // Replies with any other code are returned with their raw stream, and the typed
                // wrappers then turn them into errors.
                if (message.Code == HttpStatusCode.OK)
                {
                    ServiceUtil.CreateResponse(headers.Version, ref message, headers.ServiceMethod);
                }

                return message;
            }
            finally
            {
                // Runs even when serialization or the call throws, so every attempt is logged with
                // its duration.
                Logger.WriteMethodEnd(headers.ServiceMethod, server.Uri, headers, stopwatch.ToDuration(), request, message.Stream, LogOutputFlags.None);
            }
        }

        /// <summary>
        /// The same round trip as the IServer overload, but for a gateway endpoint.
        /// </summary>
        private static Message GetResponse(GwEndpoint server, CustomTable parameters, HeaderTable headers, ServiceRequest request)
        {
            Stopwatch stopwatch = Stopwatch.Start();
            Message message = Message.Empty;

            try
            {
                int bytesLengthOriginal;
                byte[] inputBytes = ServiceUtil.CreateRequest(headers, request, parameters, out bytesLengthOriginal);
                Logger.WriteMethodStart(headers.ServiceMethod, server.Uri, headers, request, (inputBytes != null ? inputBytes.Length : 0), bytesLengthOriginal, LogOutputFlags.None);

                message = ServiceUtil.Invoke(server, headers, inputBytes);
                if (message.Code == HttpStatusCode.OK)
                {
                    ServiceUtil.CreateResponse(headers.Version, ref message, headers.ServiceMethod);
                }

                return message;
            }
            finally
            {
                Logger.WriteMethodEnd(headers.ServiceMethod, server.Uri, headers, stopwatch.ToDuration(), request, message.Stream, LogOutputFlags.None);
            }
        }

        internal static ServiceResponse<T> GetResponse<T>(this IServer server, CustomTable parameters, HeaderTable headers, ServiceRequest request) where T : ISerializable, new()
        {
            // The configured request timeout is divided by 1000 before it goes into the headers; a
            // setting of 30000 gives 30.
            headers.Timeout = CommunicationSection.Instance.TimeoutRequest / 1000;

            ServiceResponse<T> response;
            using (Message msg = ServiceUtil.GetResponse(server, parameters, headers, request))
            {
                // A non-OK code does not throw. The caller gets a response whose Error is an
                // assertion/result error with an empty message, and the body is never read.
                if (msg.Code != HttpStatusCode.OK)
                {
                    response = new ServiceResponse<T>();
                    response.Error = new ServiceError(ServiceErrorType.Assertion, ServiceErrorCodeType.ResultError, string.Empty);
                    return response;
                }
                // The body is read in the request's content format and version, and the call
                // parameters are passed to the deserializer.
                response = Serializer.From<ServiceResponse<T>>(headers.ContentFormat, msg.Stream, headers.Version, parameters);
                return response;
            }
        }

        /// <summary>
        /// The static counterpart for gateway endpoints, with the same timeout, error and
        /// deserialization handling.
        /// </summary>
        internal static ServiceResponse<T> GetResponse<T>(GwEndpoint server, CustomTable parameters, HeaderTable headers, ServiceRequest request) where T : ISerializable, new()
        {
            headers.Timeout = CommunicationSection.Instance.TimeoutRequest / 1000;

            ServiceResponse<T> response;
            using (Message msg = ServiceUtil.GetResponse(server, parameters, headers, request))
            {
                if (msg.Code != HttpStatusCode.OK)
                {
                    response = new ServiceResponse<T>();
                    response.Error = new ServiceError(ServiceErrorType.Assertion, ServiceErrorCodeType.ResultError, string.Empty);
                    return response;
                }
                response = Serializer.From<ServiceResponse<T>>(headers.ContentFormat, msg.Stream, headers.Version, parameters);
                return response;
            }
        }

        /// <summary>
        /// This event variant leaves the headers' timeout as given and deserializes a
        /// ServiceEventResponse. It returns the same empty-message error on a non-OK code.
        /// </summary>
        internal static ServiceEventResponse GetEventResponse(IServer server, CustomTable parameters, HeaderTable headers, ServiceRequest request)
        {
            ServiceEventResponse response;
            using (Message msg = ServiceUtil.GetResponse(server, parameters, headers, request))
            {
                if (msg.Code != HttpStatusCode.OK)
                {
                    response = new ServiceEventResponse();
                    response.Error = new ServiceError(ServiceErrorType.Assertion, ServiceErrorCodeType.ResultError, string.Empty);
                    return response;
                }
                response = Serializer.From<ServiceEventResponse>(headers.ContentFormat, msg.Stream, headers.Version, parameters);
                return response;
            }
        }

        /// <summary>
        /// The gateway endpoint form of the event call, with the same error handling.
        /// </summary>
        internal static ServiceEventResponse GetEventResponse(GwEndpoint server, CustomTable parameters, HeaderTable headers, ServiceRequest request)
        {
            ServiceEventResponse response;
            using (Message msg = ServiceUtil.GetResponse(server, parameters, headers, request))
            {
                if (msg.Code != HttpStatusCode.OK)
                {
                    response = new ServiceEventResponse();
                    response.Error = new ServiceError(ServiceErrorType.Assertion, ServiceErrorCodeType.ResultError, string.Empty);
                    return response;
                }
                response = Serializer.From<ServiceEventResponse>(headers.ContentFormat, msg.Stream, headers.Version, parameters);
                return response;
            }
        }

        /// <summary>
        /// A probe that returns only the status code. Null headers are replaced, the timeout is
        /// set, a testOK flag is added, Json is forced and retries are turned off. An HttpException
        /// becomes its status code, but other exceptions propagate, unlike in the GwServiceEndpoint
        /// probe.
        /// </summary>
        internal static HttpStatusCode GetServerOKResponse(IServer server, CustomTable parameters, HeaderTable headers, ServiceRequest request)
        {
            headers = headers ?? new HeaderTable();
            headers.Timeout = CommunicationSection.Instance.TimeoutRequest / 1000;
            // When the caller passed a table, that table is changed here, so reusing it carries
            // these probe settings into later calls.
            headers.Add("testOK", true);
            headers.ContentFormat = ContentFormat.Json;
            headers.RepeatIfFails = false;
            try
            {
                using (Message msg = ServiceUtil.GetResponse(server, parameters, headers, request))
                {
                    return msg.Code;
                }
            }
            catch (Net.Http.HttpException ex)
            {
                return ex.StatusCode;
            }
        }

        /// <summary>
        /// The probe sent with the session id (SI): OK while the service runs and the session
        /// stands; Unauthorized once the server has dropped the session.
        /// </summary>
        internal static HttpStatusCode GetSessionOKResponse(GwServiceEndpoint server, string sessionID)
        {
            HeaderTable headers = new HeaderTable();
            // Without a session id the probe goes out with no SessionID header set.
            if (StringUtil.IsNotNullOrEmpty(sessionID))
            {
                headers.SessionID = sessionID;
            }
            // The server is a GwServiceEndpoint, so this lands in the GwServiceEndpoint probe,
            // which applies the timeout, the testOK flag, Json and its exception mapping.
            return GetServerOKResponse(server, null, headers, new ServiceRequest());
        }

        /// <summary>
        /// The connection check: the plain ping, as the other generation's server sends it, so a
        /// dropped session does not keep the server offline (the resume asks about the session with
        /// GetSessionOKResponse). fallbackData comes back as a new, empty table.
        /// </summary>
        internal static HttpStatusCode GetServerOKResponse(GwServiceEndpoint server, string sessionID, out Communication.ConnectionFallbackData fallbackData)
        {
            fallbackData = new Communication.ConnectionFallbackData();
            // Because the headers are null, the callee builds its own table, so only the probe
            // settings go out.
            return GetServerOKResponse(server, null, null, new ServiceRequest());
        }

        /// <summary>
        /// The gateway probe uses the same header setup as the IServer probe. Exceptions from the
        /// call itself become codes: an HttpException gives its own code and any other exception
        /// gives ExpectationFailed.
        /// </summary>
        internal static HttpStatusCode GetServerOKResponse(GwServiceEndpoint server, CustomTable parameters, HeaderTable headers, ServiceRequest request)
        {
            headers = headers ?? new HeaderTable();
            headers.Timeout = CommunicationSection.Instance.TimeoutRequest / 1000;
            headers.Add("testOK", true);
            headers.ContentFormat = ContentFormat.Json;
            headers.RepeatIfFails = false;
            try
            {
                using (Message msg = ServiceUtil.GetResponse(server, parameters, headers, request))
                {
                    return msg.Code;
                }
            }
            catch (Net.Http.HttpException ex)
            {
                return ex.StatusCode;
            }
            catch (Exception)
            {
                // Any failure that is not an HttpException is reported as 417 ExpectationFailed,
                // which callers see as a non-OK code.
                return HttpStatusCode.ExpectationFailed;
            }
        }

        /// <summary>
        /// Builds the wire bytes as a header block, a delimiter and then the body. Null headers
        /// throw; request is read without a check, so it must not be null.
        /// </summary>
        private static byte[] CreateRequest(HeaderTable headers, ServiceRequest request, CustomTable parameters, out int bytesLengthOriginal)
        {
            if (headers == null)
            {
                throw new ArgumentNullException("headers");
            }

            ContentFormat format = headers.ContentFormat;
            int version = headers.Version;
            byte[] serialized;

            using (BinaryStream stream = BinaryStream.GetFactory())
            {
                // Preset ParametersBytes are sent as they are, with no serialization. Otherwise
                // Parameters, or an empty list when it is null, are wrapped in a CustomList and
                // serialized in the header's format and version.
                if (request.ParametersBytes == null)
                {
                    CustomList customList = (request.Parameters != null) ? new CustomList(request.Parameters) : CustomList.Empty;
                    serialized = Serializer.To(customList, format, version, parameters);
                }
                else
                {
                    serialized = request.ParametersBytes;
                }

                // The body is compressed only when compression is enabled and the body reaches the
                // CompressInternalBytesLength threshold; a body one byte shorter goes out raw.
                // GZip is set before the headers are written, so the flag travels in them.
                if (headers.GZipEnabled && serialized.Length >= CompressionUtil.CompressInternalBytesLength)
                {
                    headers.GZip = true;
                    headers.WriteTo(stream, NetUtil.HEADER_DELIMITER);
                    // This is measured after the headers are written and before compression, so 40
                    // header bytes and a 2000-byte body give 2040.
                    bytesLengthOriginal = serialized.Length + stream.Length32;
                    // The compressed body goes into the stream that already holds the plain
                    // headers.
                    CompressionUtil.Compress(serialized, stream, false);
                }
                else
                {
                    headers.WriteTo(stream, NetUtil.HEADER_DELIMITER);
                    stream.Write(serialized, 0, -1);
                    // Without compression, the original length equals the number of bytes sent.
                    bytesLengthOriginal = stream.Length32;
                }

                byte[] requestBytes = stream.ToArray(0, 0);

                return requestBytes;
            }
        }

        /// <summary>
        /// Post-processes an OK reply. For versions of 40000 and above, it reads a header block
        /// from the start of the stream into msg.Headers. It then decrypts the rest when a crypto
        /// key came back, and takes the GZip flag from those headers. Older versions check the
        /// Content-Encoding header instead. A compressed payload replaces msg.Stream, and traffic
        /// statistics record the received size against the final size.
        /// </summary>
        internal static void CreateResponse(int version, ref Message msg, string serviceMethod)
        {
            BinaryStream stream = msg.Stream;

            bool gzipped = false;
            // For example, version 39999 relies on Content-Encoding being gzip, while 40000 reads
            // the headers from the stream itself.
            if (version >= 40000)
            {
                bool delimiterFound;
                // The stream position after this read marks where the body begins, and the
                // decompression step below depends on it.
                msg.Headers.InsertHeader(stream.ReadString(NetUtil.HEADER_DELIMITER, false, out delimiterFound));
                string decodeErrorMsg;
                if (msg.Headers.CryptoKey != null)
                {
                    // A failed decode throws ApplicationException with the decoder's message, and
                    // it propagates out of the GetResponse call.
                    if (!CryptoUtil.Decode(msg.Headers.CryptoKey, stream, out decodeErrorMsg))
                    {
                        throw new ApplicationException("Decrypt request error!\r\n" + decodeErrorMsg);
                    }
                }
                gzipped = msg.Headers.GZip;
            }
            else if (StringUtil.IsEquals(msg.Headers.ContentEncoding, "gzip"))
            {
                gzipped = true;
            }

            // This is taken before decompression, so it is the received size. The last statistics
            // argument is the size after decompression, which is equal to this one when nothing
            // was compressed.
            int bytesLengthOriginal = stream.Length32;

            if (gzipped)
            {
                // The bytes before the body (the header part already read) are copied first and
                // the decompressed body is appended. The position is then put back at the body
                // start. With 50 header bytes, bytes 0–49 are copied, the body follows, and the
                // position is set to 50.
                int pos = stream.Position32;
                BinaryStream outputHeaders = BinaryStream.GetFactory();
                outputHeaders.Write(stream.GetBuffer(), 0, stream.Position32);

                CompressionUtil.Decompress(stream, outputHeaders, false);
                outputHeaders.Position32 = pos;

                // The old stream is disposed once its content has been copied, and the message
                // then carries the new one.
                msg.Stream.Dispose();
                msg.Stream = outputHeaders;
            }

            // Records the service method, whether the reply was compressed, and the received and
            // final lengths.
            TrafficStatistics.Instance.MethodCallResponse(serviceMethod, gzipped, bytesLengthOriginal, msg.Stream.Length32);
        }

        /// <summary>
        /// A raw call that wraps the bytes in a new HeaderTable and returns the message as the
        /// provider gives it, with no header parsing or decompression.
        /// </summary>
        public static Message Invoke(IServer server, byte[] inputBytes, ContentFormat format = ContentFormat.Unknown, string contentType = "application/octet-stream")
        {
            HeaderTable headers = new HeaderTable(format, 20, contentType, false);
            return ServiceUtil.Invoke(server, headers, inputBytes);
        }

        /// <summary>
        /// No response post-processing happens here; GetResponse applies CreateResponse itself when
        /// the code is OK.
        /// </summary>
        public static Message Invoke(IServer server, HeaderTable headers, byte[] inputBytes = null)
        {
            return ServiceUtil.provider.Invoke(server, headers, inputBytes, null);
        }
    }
}
