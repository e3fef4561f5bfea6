/*
 * Represents one gateway server: a request (service) endpoint, an optional comet endpoint for
 * events, and the ConnectionStatus last recorded for them. EstablishConnection is the entry point.
 * It calls Establish, which reconnects the service endpoint through TryEstablishConnection,
 * requires an OK reply from HTTP servers, then connects the comet endpoint and restarts comet when
 * that connection is new. A status change is reported through ContextContainer in
 * EstablishConnection and through ApplicationFramework in SetConnectionStatus. If the status
 * becomes OfflineForced during an attempt, OfflineForced is returned and the attempt's result is
 * dropped.
 */
using System;
using System.Net;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Framework.Net;
using Drarorel.Net.Handlers;
using Drarorel.Net.Http;
using Drarorel.Net.Servers.Endpoint;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;

namespace Drarorel.Net.Servers
{
	public class Server : IGwServer
	{
		/// <summary>
		/// These static shortcuts read the channel and event servers held by the shared
		/// communicator settings, not this instance.
		/// </summary>
		public static IServer Channel
		{
			get { return ContextContainer.CommunicatorSettings.CurrentServer; }
		}

		public static IServer Event
		{
			get { return ContextContainer.CommunicatorSettings.EventServer; }
		}

		/// <summary>
		/// This is a prefix test, so URLs with both the http and https schemes count as HTTP.
		/// </summary>
		public static bool IsHttp(string url)
		{
			return StringUtil.StartsWith(url, "http");
		}

		/// <summary>
		/// Online needs a connected service endpoint. A missing comet endpoint is fine, but one
		/// that exists must also be connected.
		/// </summary>
		public bool IsOnline()
		{
			return serviceEndpoint != null && serviceEndpoint.GetConnection(true).ConnectionState == ConnectionState.Connected
				&& (cometEndpoint == null || cometEndpoint.GetConnection(true).ConnectionState == ConnectionState.Connected);
		}

		public void CloseConnection()
		{
			if (serviceEndpoint != null)
			{
				serviceEndpoint.CloseConnection();
			}

			if (cometEndpoint != null)
			{
				cometEndpoint.CloseConnection();
			}
		}

		/// <summary>
		/// Only the service endpoint URIs are compared, so both servers must have a service
		/// endpoint.
		/// </summary>
		public bool UrlEquals(Server channelServer)
		{
			return StringUtil.IsEquals(channelServer.serviceEndpoint.Uri, serviceEndpoint.Uri);
		}

		internal ConnectionStatus connectionStatus;
		/// <summary>
		/// ServerManager sets these through object initializers. cometEndpoint stays null for TCP
		/// servers and for HTTP descriptors without events.
		/// </summary>
		internal GwServiceEndpoint serviceEndpoint;
		internal GwCometEndpoint cometEndpoint;

		#region Connection

		internal ConnectionStatus EstablishConnection(out string message, bool log, out bool changed)
		{
			changed = false;
			message = null;

			// The prior status lets the finally block detect a change. If Establish throws,
			// newConnectionStatus still equals it, so no change is reported.
			ConnectionStatus preConnectionStatus = this.connectionStatus;
			ConnectionStatus newConnectionStatus = preConnectionStatus;

			try
			{
				newConnectionStatus = Establish();

				// If the status became OfflineForced while Establish ran, the attempt's result is
				// discarded. Resetting newConnectionStatus keeps the finally block from raising a
				// change, and OfflineForced returns without calling SetConnectionStatus.
				if (this.connectionStatus == ConnectionStatus.OfflineForced)
				{
					newConnectionStatus = preConnectionStatus;
					return ConnectionStatus.OfflineForced;
				}
			}
			finally
			{
				if (newConnectionStatus != preConnectionStatus)
				{
					changed = true;

					Logger.WriteDebug("ApplicationFramework.EstablishConnectionEnd",
						"Finished establishing connection to uri " + serviceEndpoint.Uri + "." + Environment.NewLine
							+ "Current status: " + newConnectionStatus);

					ContextContainer.OnConnectionStatusChanged(preConnectionStatus, newConnectionStatus);
				}
			}

			// This raises ApplicationFramework's change notification only when the stored status
			// actually differs.
			SetConnectionStatus(newConnectionStatus);

			return this.connectionStatus;
		}

		private ConnectionStatus Establish()
		{
			// A connection left with a socket error is closed first, so the connect below starts
			// fresh instead of reusing it.
			if (serviceEndpoint.GetConnection(true).Error != SocketError.Success)
			{
				serviceEndpoint.CloseConnection();
			}

			bool connectionStateChanged;
			ConnectionStatus connectionStatus = TryEstablishConnection(serviceEndpoint.GetConnection(true), true, out connectionStateChanged);

			if (connectionStatus == ConnectionStatus.Online)
			{
				if (serviceEndpoint.ConnectionType == ConnectionType.Http)
				{
					// An HTTP server must also answer an empty ServiceRequest with 200 OK. Any
					// other code closes the connection and counts as Offline.
					HttpStatusCode httpStatusCode = ServiceUtil.GetServerOKResponse(serviceEndpoint, null, null, new ServiceRequest());
					if (httpStatusCode != HttpStatusCode.OK)
					{
						serviceEndpoint.CloseConnection();
						return ConnectionStatus.Offline;
					}
				}

				if (cometEndpoint != null)
				{
					if (cometEndpoint.GetConnection(true).Error != SocketError.Success)
					{
						cometEndpoint.CloseConnection();
					}

					// From here the comet result replaces the service result, so a server with a
					// comet endpoint is Online only when both connected.
					connectionStatus = TryEstablishConnection(cometEndpoint.GetConnection(true), true, out connectionStateChanged);

					//ReUp comet communication
					if (connectionStatus == ConnectionStatus.Online)
					{
						// Comet restarts only when its connection became connected on this
						// attempt, not on every pass while it stays connected.
						if (connectionStateChanged)
						{
							StartComet();
						}
					}
				}
			}

			return connectionStatus;
		}

		private ConnectionStatus TryEstablishConnection(ICommunicator client, bool log, out bool connectionStateChanged)
		{
			connectionStateChanged = false;
			string message = null;

			// An already connected client returns Online at once, with connectionStateChanged left
			// false.
			ConnectionState? preState = client.ConnectionState;
			if (preState == ConnectionState.Connected)
			{
				return ConnectionStatus.Online;
			}

			try
			{
				// OnBeginAction and OnEndAction bracket the connect with the configured connect
				// timeout. The finally block runs OnEndAction after success, failure or an
				// exception.
				ConnectionManager.OnBeginAction(client,
					CommunicationSection.Instance.TimeoutConnect);

				ConnectionState newState = client.Connect(out message);
				if (newState != ConnectionState.Connected)
				{
					client.Dispose();
				}

				connectionStateChanged = preState != newState;
				return newState == ConnectionState.Connected ? ConnectionStatus.Online : ConnectionStatus.Offline;
			}
			catch (Exception exception)
			{
				// Exceptions are logged only when log is set and are always reported as Offline,
				// so callers never see them.
				if (log)
				{
					Logger.WriteDebug(exception, "ApplicationFramework.EstablishConnection", message, null, LogOutputFlags.Internal);
				}

				return ConnectionStatus.Offline;
			}
			finally
			{
				ConnectionManager.OnEndAction(client);
			}
		}

		private void StartComet()
		{
			if (cometEndpoint == null)
			{
				return;
			}

			cometEndpoint.StartComet(this);
		}

		internal void SetConnectionStatus(ConnectionStatus status)
		{
			// An unchanged status returns early, so repeated calls raise no duplicate events.
			if (connectionStatus == status)
			{
				return;
			}

			ConnectionStatus prevStatus = connectionStatus;
			connectionStatus = status;

			ApplicationFramework.ConnectionStatusChanged(prevStatus, connectionStatus);
		}

		#endregion
	}
}
