/*
 * Matches replies arriving on TCP connections to the callers waiting for them, and routes pushed
 * event batches to the event consumer. GetResponse registers a Request under the server's type ID
 * and the request ID, sends the framed bytes, then blocks on that Request's ManualResetEvent. On
 * the receive thread, OnDataReceived parses the header line, and OnData hands the stream and
 * headers to the matching Request and signals it. requestsTable is shared by both threads, and its
 * per-server tables are created under syncRoot. Reset releases every waiter and empties the table,
 * and OnError logs a failure and disposes the connection.
 */
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Net.Handlers;
using Drarorel.Runtime;
using Drarorel.Runtime.Events;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Drarorel.Framework.Net.Sockets
{
	internal static class TcpManager
	{
		/// <summary>
		/// One pending call. The waiting thread blocks on mre, and OnData or Reset fill
		/// responseStream and responseHeaders before setting it, so the waiter reads them only
		/// after the signal.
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
		
		
		private static object syncRoot;
		/// <summary>
		/// Keyed first by server type ID, then by request ID. GetResponse adds entries under
		/// server.TypeID while OnData looks them up by client.ServerTypeID, so the two must agree
		/// for a reply to be found.
		/// </summary>
		private static SyncTable<byte,  SyncTable<long, Request>> requestsTable;
		
		
		static TcpManager()
		{
			syncRoot = new object();
			requestsTable = new SyncTable<byte, SyncTable<long, Request>>();
		}

		/// <summary>
		/// Reads the header line, deserializes the body as a ServiceEventResponse in the format and
		/// version named by the headers, and queues its events on the EventConsumerBase instance.
		/// </summary>
		internal static void OnEventsReceived(ICommunicator client, BinaryStream stream, Exception ex = null)
		{
			HeaderTable headers = new HeaderTable();
			bool isEmpty;
			
			var line = stream.ReadString(NetUtil.HEADER_DELIMITER, false, out isEmpty);
			headers.InsertHeader(line);
			if (isEmpty)
			{
				Logger.WriteWarning("TcpManager.OnEventsReceived",
					"Error parsing response headers!", null, null,
					LogOutputFlags.Internal);
				return;
			}
			
			Message message = new Message(HttpStatusCode.OK, headers, stream);
			try
			{
				ServiceUtil.CreateResponse(ContextContainer.CommunicatorSettings.ProtocolVersion, ref message, string.Empty);
				
				var result = Serializer.From<ServiceEventResponse>(headers.ContentFormat, message.Stream, headers.Version, CustomTable.Empty);
				
				InstanceProvider.Get<EventConsumerBase>().IncomingEvent(result.Events);
			}
			finally
			{
				// The message is disposed even when deserialization or IncomingEvent throws; the
				// exception still reaches the receive loop, which closes the connection.
				message.Dispose();
			}
		}

		internal static void OnDataReceived(ICommunicator client, BinaryStream stream)
		{
			HeaderTable headers = new HeaderTable();
			bool isEmpty;
			
			var line = stream.ReadString(NetUtil.HEADER_DELIMITER, false, out isEmpty);
			headers.InsertHeader(line);
			if (isEmpty)
			{
				Logger.WriteWarning("TcpManager.OnDataReceived",
					"Error parsing response headers!", null, null,
					LogOutputFlags.Internal);
				return;
			}
			
			OnData(client, headers, stream);
		}

		private static void OnData(ICommunicator client, HeaderTable headers, BinaryStream stream)
		{
			SyncTable<long, Request> requests;
			Request request;
			// A reply is delivered only while its request ID is still registered for this server
			// type. Late replies, such as those arriving after a timeout removed the entry, are
			// dropped without a log.
			if (requestsTable.TryGetValue(client.ServerTypeID, out requests) && (requests.Count > 0) &&
				requests.TryGetValue(headers.RequestID, out request))
			{
				requests.Remove(headers.RequestID);
				
				request.responseStream = stream;
				request.responseHeaders = headers;
				
				// Set comes after both fields are assigned, so the thread released in GetResponse
				// sees the stream and headers.
				request.mre.Set();
			}
		}

		/// <summary>
		/// The log source gets the connection state appended when it is not Connected. Disposal is
		/// skipped when the connection is already Disconnected.
		/// </summary>
		internal static void OnError(ICommunicator client, string operation, Exception ex = null, bool throwSocketEx = false)
		{
			var title = ExceptionUtil.ToHeader(ex) + Environment.NewLine
				+ "Message: " + ExceptionUtil.ToMessage(ex, false) + Environment.NewLine
				+ "Stack: " + ExceptionUtil.ToTrace(ex, false);
			
			Logger.WriteWarning("TcpManager.OnError" + (client.ConnectionState == ConnectionState.Connected ? String.Empty : ("+" + client.ConnectionState)),
			                    "Closing socket while performing operation '" + operation + "'." + Environment.NewLine
			                    + "Socker err:"+client.Error + Environment.NewLine
			                    + " Exception: " + (StringUtil.IsNullOrEmpty(title) ? "--" : title),
				null, null,
				LogOutputFlags.Internal);
			
			if (client.ConnectionState != ConnectionState.Disconnected)
			{
				client.Dispose();
			}
		}


		/// <summary>
		/// Sends inputBytes and blocks the calling thread until one of three things happens: OnData
		/// delivers the reply with the same headers.RequestID, Reset releases it, or the configured
		/// TimeoutRequest elapses.
		/// </summary>
		internal static Message GetResponse(IServer server, HeaderTable headers, byte[] inputBytes)
		{
			ICommunicator comm = server.GetConnection(true);
			SyncTable<long, Request> requests;
			lock (syncRoot)
			{
				if (!requestsTable.TryGetValue(server.TypeID, out requests))
				{
					requestsTable.Add(server.TypeID, requests = new SyncTable<long, Request>());
				}
			}
			
			Request request;
			try
			{
				// The Request is registered before sending, so a fast reply on the receive thread
				// already finds it.
				requests.Add(headers.RequestID, request = new Request(headers.RequestID));
				
				BinaryStream stream = BinaryStream.GetFactory();
				
				stream.Reset();
				stream.WriteLength(inputBytes.Length);
				
				stream.Write(inputBytes);
				
				comm.Send(stream);


				// A Channel.Disconnect call does not wait for a reply; a fixed response stream is
				// built locally and returned with status 200.
				if (StringUtil.IsEquals(headers.ServiceMethod, "Channel.Disconnect"))
				{
					request.responseStream = BinaryStream.GetFactory();
					request.responseStream.WriteString("RQ" + headers.RequestID
					                                   + "|TI1424089534637|DU31|CE2\r\n{}");
					
				}
				else if (!request.mre.WaitOne(Drarorel.Diagnostics.Configuration.CommunicationSection.Instance.TimeoutRequest))
				{
					// On timeout the pending entry is removed through OnData with an empty stream,
					// so a later reply is dropped; a TimedOut SocketException is then thrown.
					OnData(comm, new HeaderTable() { RequestID = request.requestID }, BinaryStream.GetFactory());
					throw new SocketException((int)SocketError.TimedOut);
				}
			}
			finally
			{
			}
			
			if (request.clientError != SocketError.Success)
				throw new SocketException((int)request.clientError);
			
			// Status is 200 when a response stream was delivered and 417 otherwise; missing
			// headers become an empty HeaderTable.
			return new Message((HttpStatusCode)(request.responseStream != null ? 200 : 417), request.responseHeaders ?? new HeaderTable(), request.responseStream);
		}
		
		internal static void Stop()
		{
		}

		/// <summary>
		/// Gives every waiting Request the same fixed-format response used for Channel.Disconnect,
		/// carrying its own request ID, and signals it. It then clears all tables, so no earlier
		/// request ID can be matched afterwards.
		/// </summary>
		internal static void Reset()
		{
			lock (syncRoot)
			{
				foreach (var kvp in requestsTable)
				{
					Request request;
					foreach (var requestEntry in kvp.Value)
					{
						request = requestEntry.Value;
						
						if (request.mre != null)
						{
							request.responseStream = BinaryStream.GetFactory();
							request.responseStream.WriteString("RQ" + request.requestID
							                                   + "|TI1424089534637|DU31|CE2\r\n{}");
							request.mre.Set();
						}
					}
				}
				
				requestsTable.Clear();
			}
		}
	}
}
