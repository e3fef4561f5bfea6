/*
 * Correlates TCP request and response messages. GetResponse registers a Request under the server's
 * type ID and the request ID, frames and sends the bytes, then blocks on the request's event until
 * a reply, a timeout or a reset arrives. Replies come in through OnDataReceived and
 * OnDataHandlerReceived, which parse headers, find the pending request by the same two keys,
 * remove it, attach the response and wake the waiter. Event pushes take a separate path through
 * OnEventsReceived to the event consumer. requestsTable is the shared state, and Reset wakes every
 * pending request with a canned reply and empties it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Net;
using Drarorel.Net.Sockets;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Framework.Net.Sockets
{
    public static class TcpManager
    {
        static object syncRoot = new object();
        /// <summary>
        /// The outer key is the server type byte and the inner key is the request ID. A request
        /// stays here from GetResponse until a reply, the timeout path or Reset removes it.
        /// </summary>
        private static SyncTable<byte, SyncTable<long, Request>> requestsTable = new SyncTable<byte, SyncTable<long, Request>>();

        /// <summary>
        /// Pending-call state shared by the thread blocked in GetResponse and the receive callback,
        /// which fills responseStream and responseHeaders before setting mre.
        /// </summary>
        private class Request
        {
            internal long requestID;
            internal ManualResetEvent mre;
            internal BinaryStream responseStream;
            internal HeaderTable responseHeaders;
            internal SocketError clientError;
            internal string message;

            public Request(long requestID) 
            {
                this.mre = new ManualResetEvent(false);
                this.requestID = requestID;    
            }
        }

        static TcpManager()
        { }

        /// <summary>
        /// Parses headers, wraps the rest of the stream as an OK message and lets
        /// ServiceUtil.CreateResponse rework it by reference. It then deserializes a
        /// ServiceEventResponse from the resulting stream and hands its events to the
        /// IEventConsumer, tagged with the sending client's server type. When header parsing fails,
        /// the message is dropped after the warning.
        /// </summary>
        public static void OnEventsReceived(ICommunicator client, BinaryStream stream, Exception ex = null)
        {
            HeaderTable headers;

            if (!ParseHeaders("OnEventsReceived", stream, out headers)) return;

            var message = new Drarorel.Net.Message(System.Net.HttpStatusCode.OK, headers, stream);

            try
            {
                Utilities.ServiceUtil.CreateResponse(ContextContainer.CommunicatorSettings.ProtocolVersion, ref message, string.Empty);
                var eventData = Serializer.From<ServiceEventResponse>(headers.ContentFormat, message.Stream, ContextContainer.CommunicatorSettings.ProtocolVersion, CustomTable.Empty);

                InstanceProvider.Get<IEventConsumer>().IncomingEvent(eventData.Events, client.ServerTypeID);
            }
            finally
            {
                // Runs even when deserialization or the consumer throws, so the message is
                // released before the exception propagates.
                message.Dispose();
            }
        }

        /// <summary>
        /// Reads one string up to NetUtil.HEADER_DELIMITER into a fresh table. On a read error it
        /// logs a file-only warning under "TcpManager." plus section and returns false, and every
        /// caller then drops the message.
        /// </summary>
        private static bool ParseHeaders(string section, BinaryStream stream, out HeaderTable headers)
        {
            headers = new HeaderTable();

            var isErrorParsingHeaders = false;

            headers.InsertRange(stream.ReadString(NetUtil.HEADER_DELIMITER, false, out isErrorParsingHeaders));

            if (isErrorParsingHeaders)
            {
                Logger.WriteWarning("TcpManager." + section, "Error parsing response headers!", null, null, LogOutputFlags.File);
                return false;
            }

            return true;
        }

        public static void OnDataReceived(ICommunicator client, BinaryStream stream)
        {
            HeaderTable headers;

            if (!ParseHeaders("OnDataReceived", stream, out headers)) return;

            OnData(client, headers, stream);
        }

        public static void OnDataHandlerReceived(ICommunicator client, BinaryStream stream)
        {
            HeaderTable headers;

            if (!ParseHeaders("OnDataHandlerReceived", stream, out headers)) return;

            SyncTable<long, Request> reqTable;
            Request req;

            // A reply whose request ID is no longer pending (timed out, reset or unknown) is
            // ignored. Because the entry is removed before signalling, a second reply with the
            // same ID finds nothing.
            if (requestsTable.TryGetValue(client.ServerTypeID, out reqTable) && reqTable.Count > 0 && reqTable.TryGetValue(headers.RequestID, out req))
            {
                reqTable.Remove(headers.RequestID);

                req.responseStream = stream;
                req.responseHeaders = headers;
                req.mre.Set();
            }
        }

        /// <summary>
        /// Shared completion step. The timeout path of GetResponse also calls it with only the
        /// request ID, so the entry is removed and the waiter's event is set.
        /// </summary>
        private static void OnData(ICommunicator client, HeaderTable headers, BinaryStream stream)
        {
            SyncTable<long, Request> reqTable;
            Request req;

            if (requestsTable.TryGetValue(client.ServerTypeID, out reqTable) && reqTable.Count > 0 && reqTable.TryGetValue(headers.RequestID, out req))
            {
                reqTable.Remove(headers.RequestID);

                req.responseStream = stream;
                req.responseHeaders = headers;
                req.mre.Set();
            }
        }

        /// <summary>
        /// Logs the formatted exception and the client's socket error. When the client is not
        /// Connected, the log section gets "+" and the state appended. The client is then disposed
        /// unless it is already Disconnected.
        /// </summary>
        public static void OnError(ITcpCommunicator client, string operation, Exception ex = null, bool throwSocketEx = false)
        {
            var exception = ExceptionUtil.ToHeader(ex) + Environment.NewLine
                + "Message: " + ExceptionUtil.ToMessage(ex, false) + Environment.NewLine
                + "Stack: " + ExceptionUtil.ToTrace(ex, false);

            Logger.WriteWarning("TcpManager.OnError" + (client.ConnectionState == ConnectionState.Connected ? string.Empty : "+" + client.ConnectionState.ToString()),
                "Closing socket of communicator " + client.ID
                + " while performing operation '" + operation + "'." + Environment.NewLine
                + "Socker err:" + client.Error.ToString() + Environment.NewLine
                + " Exception: " + (exception.IsNullOrEmpty() ? "--" : exception), null, null, LogOutputFlags.File);

            if (client.ConnectionState != ConnectionState.Disconnected)
                client.Dispose(true);
        }

        /// <summary>
        /// Blocks the caller until the reply for headers.RequestID arrives or
        /// CommunicationSection.Instance.TimeoutRequest elapses. A timeout or a non-Success
        /// clientError surfaces as a SocketException.
        /// </summary>
        public static Drarorel.Net.Message GetResponse(IServer server, HeaderTable headers, byte[] inputBytes)
        {
            var client = server.GetConnection(true) as ITcpCommunicator;

            #region initialize requests queue

            SyncTable<long, Request> reqTable = null;

            // The lock makes check-and-add atomic, so two first callers for one server type cannot
            // each install their own table and strand a request.
            lock (syncRoot)
            {
                if (!requestsTable.TryGetValue(server.TypeID, out reqTable))
                {
                    requestsTable.Add(server.TypeID, reqTable = new SyncTable<long, Request>());
                }
            }

            #endregion

            #region request initialize and wait

            var req = null as Request;
            // Registered before sending, so a reply that arrives immediately still finds its
            // entry.
            reqTable.Add(headers.RequestID, req = new Request(headers.RequestID));

            var stream = BinaryStream.GetFactory();
            stream.Reset();

            var isHandlerMessage = headers.ContainsKey("HN");

            stream.WriteHeader(inputBytes.Length, (isHandlerMessage ? OpCodes.HandlerMessage : OpCodes.Message));
            stream.Write(inputBytes, 0, -1);
            // Rewinds after writing so the send reads the frame starting from its header.
            stream.SeekToBegin();

            if (isHandlerMessage)
            {
                client.InvokeHandler(stream);
            }
            else
            {
                client.Send(stream);
            }
            
            // A Channel.Disconnect call does not wait; it gets a fixed canned response at once.
            if(StringUtil.IsEquals(headers.ServiceMethod, "Channel.Disconnect", true))
            {
                req.responseStream = BinaryStream.GetFactory();
                req.responseStream.WriteString("RQ" + headers.RequestID + "|TI1424089534637|DU31|CE2\r\n{}");
            }
            else if (!req.mre.WaitOne(CommunicationSection.Instance.TimeoutRequest))
            {
                // On timeout, completing the request with an empty stream removes it from the
                // table, so a late reply is ignored. The caller then gets SocketError.TimedOut.
                OnData(client, new HeaderTable { RequestID = req.requestID }, BinaryStream.GetFactory());
                throw new SocketException((int)SocketError.TimedOut);
            }

            if (req.clientError != SocketError.Success) throw new SocketException((int)req.clientError);

            #endregion // request initialize and wait

            var respHeaders = req.responseHeaders ?? new HeaderTable();
            // With no response stream the status is 417, whatever the headers say. Otherwise the
            // status comes from the reply headers, or from an empty table when none were recorded,
            // as with the canned responses.
            return new Drarorel.Net.Message((System.Net.HttpStatusCode)(req.responseStream == null ? 417 : (int)respHeaders.StatusCode), respHeaders, req.responseStream);
        }

        internal static void Stop()
        {
        }

        /// <summary>
        /// Wakes every pending caller of GetResponse with the canned response also used for
        /// Channel.Disconnect, then empties the table. It runs under syncRoot, so no per-server
        /// table is created while it runs.
        /// </summary>
        internal static void Reset()
        {
            lock (syncRoot)
            {
                foreach (var entry in requestsTable)
                {
                    foreach (var requestEntry in entry.Value)
                    {
                        var req = requestEntry.Value;

                        if (req.mre != null)
                        {
                            req.responseStream = BinaryStream.GetFactory();
                            req.responseStream.WriteString("RQ" + req.requestID + "|TI1424089534637|DU31|CE2\r\n{}");
                            req.mre.Set();
                        }
                    }
                }

                requestsTable.Clear();
            }
        }

    }
}
