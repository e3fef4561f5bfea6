/*
 * Builds channel servers from server descriptors and keeps the current one connected from a
 * background worker. OnChannelServer creates HTTP and TCP Server instances, picks one by the
 * configured connection type and makes it current. The first server picked also becomes the
 * default that CurrentServer falls back to. MonitorConnection spawns ThreadHandler once per
 * process when auto-reconnect is enabled. That loop runs EstablishConnection when the interval has
 * passed or callers are waiting, then releases those WaitForNextEnsure callers with the result.
 * ForceOffline sets OfflineForced, which stops automatic reconnects until ForceOffline(false)
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Framework.Net;
using Drarorel.Framework.Net.Sockets;
using Drarorel.Net.Servers.Endpoint;
using Drarorel.Principal;
using Drarorel.Resources;
using Drarorel.Runtime.Services;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Net.Servers
{
	internal class ServerManager : IMultiWorkerItem
	{
		public ServerManager()
		{
			MonitorConnection();
		}

		/// <summary>
		/// These are static, so at most one monitoring worker is spawned across all ServerManager
		/// instances.
		/// </summary>
		static object syncRoot = new object();
		static bool initialized;

		private bool stopped;


		/// <summary>
		/// channelDefault is the first server chosen and is never replaced. channelCurrent holds
		/// the latest server, and ResetConnections(true) clears it.
		/// </summary>
		private Server channelDefault;
		private Server channelCurrent;
		private ServerDescriptor channelDescriptor;
		private ServerDescriptor roomDescriptor;


		static GwServiceEndpoint CreateServiceEndpoint(CommunicatorSettingsBase communicatorSettings, ServerEntity serverEntity, ConnectionType connectionType,
			GwEndpoint.ConnectionStateChangedDlg onConnectionStateChangedHandler)
		{
			// Returns null when the descriptor lacks this entry or the type is Unknown, so a
			// Server can end up without that endpoint.
			if (serverEntity == null || connectionType == ConnectionType.Unknown)
			{
				return null;
			}

			return new GwServiceEndpoint(10, serverEntity.Url, communicatorSettings.ProtocolVersion, communicatorSettings.contentFormat,
				connectionType, serverEntity.Ping, onConnectionStateChangedHandler);
		}

		static GwCometEndpoint CreateEventEndpoint(CommunicatorSettingsBase communicatorSettings, ServerEntity.EventServer serverEntity,
			ConnectionType connectionType, GwEndpoint.ConnectionStateChangedDlg onConnectionStateChangedHandler)
		{
			if (serverEntity == null || connectionType == ConnectionType.Unknown)
			{
				return null;
			}

			return new GwCometEndpoint(10, serverEntity.Url, communicatorSettings.ProtocolVersion, communicatorSettings.contentFormat,
				connectionType, serverEntity.Timeout, serverEntity.CometID, onConnectionStateChangedHandler);
		}


		public Server CurrentServer
		{
			// Falls back to the default server when no current one is set. It is null only before
			// the first successful OnChannelServer.
			get { return channelCurrent ?? channelDefault; }
		}

		internal GwServiceEndpoint ServiceEndpoint
		{
			get { return CurrentServer.serviceEndpoint; }
		}

		internal GwCometEndpoint CometEndpoint
		{
			get { return CurrentServer.cometEndpoint; }
		}


		private void OnServiceEndpointConnectionStateChanged(ConnectionState oldState, ConnectionState newState)
		{
			if (newState == ConnectionState.Disconnected)
			{
			}
		}

		private void OnCometEndpointConnectionStateChanged(ConnectionState oldState, ConnectionState newState)
		{
			// A disconnected comet endpoint terminates the running comet. Establish starts it
			// again once the comet connection newly connects.
			if (newState == ConnectionState.Disconnected && CometEndpoint != null && CometEndpoint.comet != null)
			{
				CometEndpoint.comet.Terminate("CometEndpointDisconnected");
			}
		}

		private ConnectionStatus EstablishConnection(out string message, bool log, out bool changed)
		{
			changed = false;
			message = null;

			// A forced-offline server is never reconnected here; ForceOffline(false) is what
			// leaves this state.
			if (CurrentServer.connectionStatus == ConnectionStatus.OfflineForced)
			{
				return ConnectionStatus.OfflineForced;
			}

			// When the server is already online nothing is attempted, and changed stays false.
			if (CurrentServer.IsOnline())
			{
				return ConnectionStatus.Online;
			}

			ConnectionStatus value = CurrentServer.EstablishConnection(out message, log, out changed);
			// This ensures the worker exists; after the first spawn it only takes the lock and
			// returns.
			MonitorConnection();

			return value;
		}

		internal void OnChannelServer(CommunicatorSettingsBase communicatorSettings, ServerDescriptor descriptor, bool sessionChanged, bool establishConnection = false)
		{
			if (descriptor == null)
			{
				return;
			}

			channelDescriptor = descriptor;

			Server serverHttp = null;
			Server serverTcp = null;
			Server server = null;

			// Only the HTTP server gets a comet endpoint, built from the descriptor's Events
			// entry.
			if (descriptor.Http != null)
			{
				serverHttp = new Server
				{
					serviceEndpoint = CreateServiceEndpoint(communicatorSettings, descriptor.Http, ConnectionType.Http, OnServiceEndpointConnectionStateChanged),
					cometEndpoint = CreateEventEndpoint(communicatorSettings, descriptor.Http.Events, ConnectionType.Http, OnCometEndpointConnectionStateChanged)
				};
			}

			if (descriptor.Tcp != null)
			{
				serverTcp = new Server
				{
					serviceEndpoint = CreateServiceEndpoint(communicatorSettings, descriptor.Tcp, ConnectionType.Tcp, OnServiceEndpointConnectionStateChanged)
				};
			}

			//Set default server

			switch (communicatorSettings.connectionType)
			{
				// The configured type is preferred, with a fallback to the other. For example, a
				// Tcp setting with only an Http entry yields the HTTP server. Any other configured
				// type leaves server null, which throws below.
				case ConnectionType.Http:
					server = serverHttp ?? serverTcp;
					break;
				case ConnectionType.Tcp:
					server = serverTcp ?? serverHttp;
					break;
			}

			if (server == null)
			{
				throw new ArgumentException("Channel server could not be determined from descriptor!");
			}

			// Only the first channel server becomes the default.
			if (channelDefault == null)
			{
				channelDefault = server;
			}

			SetCurrentChannelServer(server, sessionChanged, establishConnection);
		}

		internal void OnRoomServer(CommunicatorSettingsBase communicatorSettings, ServerDescriptor descriptor)
		{
			roomDescriptor = descriptor;
		}


		#region Connection monitoring

		internal void MonitorConnection()
		{
			if (!CommunicationSection.Instance.ConnectionAutoReconnect)
			{
				return;
			}

			lock (syncRoot)
			{
				// The static flag, checked under syncRoot, limits the spawn to once per process.
				// With auto-reconnect disabled nothing is spawned, and WaitForNextEnsure callers
				// are released only by their timeout.
				if (!initialized)
				{
					ThreadMultiworkerEmulator.Spawn(this);
					initialized = true;
				}
			}
		}

		public void ForceOffline(bool force)
		{
			if (force)
			{
				Logger.WriteDebug("ApplicationFramework.ForceOffline", "Forcing offline mode.");

				// The status is captured first so the reset and the context event happen only on
				// the transition into OfflineForced, not on repeated calls.
				ConnectionStatus originalStatus = CurrentServer.connectionStatus;
				// This applies to both the default and the current server, which may be different
				// objects.
				SetConnectionStatus(ConnectionStatus.OfflineForced);

				//Unregister client from server properly because otherwise the catch in the not forced block is triggered,
				//leaving the client logged in at the server 
				if (originalStatus != ConnectionStatus.OfflineForced)
				{
					ApplicationFramework app = ApplicationManager.Get<ApplicationFramework>();

					app.Reset(ResetFlags.ForceOffline);

					ContextContainer.OnConnectionStatusChanged(originalStatus, ConnectionStatus.OfflineForced);
				}
			}
			else
			{
				// Clearing sets only the current server to Offline. EstablishConnection then no
				// longer skips it, so the worker tries again.
				CurrentServer.SetConnectionStatus(ConnectionStatus.Offline);
			}
		}

		private void SetConnectionStatus(ConnectionStatus connectionStatus)
		{
			if (channelDefault != null)
			{
				channelDefault.SetConnectionStatus(connectionStatus);
			}
			if (channelCurrent != null)
			{
				channelCurrent.SetConnectionStatus(connectionStatus);
			}
		}

		public void ResetConnections(bool forcingOffline)
		{
			TcpManager.Reset();

			if (CurrentServer != null)
			{
				CurrentServer.CloseConnection();
			}


			// Dropping channelCurrent makes CurrentServer return the default server, whose
			// connection is then closed as well.
			if (forcingOffline)
			{
				channelCurrent = null;

				if (CurrentServer != null)
				{
					CurrentServer.CloseConnection();
				}
			}
		}

		private void SetCurrentChannelServer(Server channelServer, bool sessionChanged, bool establishConnection = false)
		{
			// On the first call from OnChannelServer this is the server just made default. Old and
			// new are then the same object, so nothing is closed unless the session changed.
			Server oldChannelServer = CurrentServer;
			channelCurrent = channelServer;

			// Close socket if connection config changed or channel url changed
			if (sessionChanged || !oldChannelServer.UrlEquals(channelServer))
			{
				oldChannelServer.CloseConnection();
			}

			// When an immediate connection is requested, this blocks the caller until the worker's
			// next check or the WaitForNextEnsure timeout.
			if (establishConnection && CurrentServer.connectionStatus != ConnectionStatus.Online)
			{
				Logger.WriteDebug("ServerManager.SetCurrentChannelServer", "New channel server requires connection now! (change from " + oldChannelServer.serviceEndpoint.Uri + " to " + channelServer.serviceEndpoint.Uri + " session changed: " + sessionChanged + ")");
				WaitForNextEnsure(null, false);
			}
		}
	
		public void ThreadHandler()
		{
			int interval = CommunicationSection.Instance.ConnectionAutoReconnectInterval;

			DateTime lastCheck = DateTime.MinValue;

			while (!stopped)
			{
				try
				{

					// Connection work runs only while the application is running or a user is
					// connecting. Otherwise the outer loop idles in one-second steps.
					while (ApplicationFramework.applicationStatus == ApplicationStatus.Running
					    || ApplicationFramework.applicationStatus == ApplicationStatus.UserConnecting)
					{
						try
						{
							// A check also runs whenever callers wait in WaitForNextEnsure, so
							// they are served on the next 500 ms pass regardless of the interval.
							if (lastCheck.SubtractNow().TotalMilliseconds > interval || toNotify.IsNotNullOrEmpty())
							{
								string message;
								bool changed;

								ConnectionStatus cs = EstablishConnection(out message, true, out changed);

								// lastCheck is refreshed only after a change or an Offline result,
								// which spaces failed reconnect attempts by interval.
								if (changed || cs == ConnectionStatus.Offline)
								{
									lastCheck = DateTime.UtcNow;
								}

								OnEnsured(changed, cs);
							}
						}
						catch (Exception exception)
						{
							Logger.WriteError(exception);
						}
						finally
						{
							// Sleeping in finally keeps the loop from spinning even when a check
							// throws.
							Thread.Sleep(500);
						}
					}
				}
				catch (ThreadAbortException)
				{
					// An abort or interrupt ends the worker; other exceptions are logged and the
					// loop continues.
					stopped = true;
				}
				catch (ThreadInterruptedException)
				{
					stopped = true;
				}
				catch (Exception exception)
				{
					Logger.WriteError(exception);
				}
				finally
				{
					Thread.Sleep(1000);
				}

				// Quitting stops the worker after the current outer pass.
				if (ApplicationFramework.applicationStatus == ApplicationStatus.Quitting)
				{
					stopped = true;
				}
			}
		}

		public bool Stopped
		{
			set { stopped = value; }
			get { return stopped; }
		}

		private void OnEnsured(bool changed, ConnectionStatus cs)
		{
			if (toNotify.IsNullOrEmpty())
			{
				return;
			}

			lock (toNotify)
			{
				int count = toNotify.Count;

				// The loop walks backwards so RemoveAt does not shift waiters not yet visited.
				// Each waiter's result fields are filled before its event is set.
				for (int i = count - 1; i >= 0; i--)
				{
					toNotify[i].connectionChanged = changed;
					toNotify[i].connectionStatus = cs;
					toNotify[i].mre.Set();
					toNotify.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Each instance is one pending WaitForNextEnsure caller. The worker writes the result
		/// fields and then sets mre to wake it.
		/// </summary>
		private class WaitEnsure
		{
			internal ManualResetEvent mre;
			internal bool reconnectUser;
			internal bool connectionChanged;
			internal ConnectionStatus connectionStatus;

			public WaitEnsure(bool reconnectUser)
			{
				mre = new ManualResetEvent(false);
				this.reconnectUser = reconnectUser;
			}
		}

		List<WaitEnsure> toNotify = new List<WaitEnsure>();

		internal ConnectionStatus WaitForNextEnsure(ICommunicationProvider provider, bool reconnectUser)
		{
			WaitEnsure we;
			lock (toNotify)
			{
				toNotify.Add(we = new WaitEnsure(reconnectUser));
			}
			// The wait is one minute when timeouts are disabled, otherwise twice the request
			// timeout in milliseconds. For example, 30000 gives 60 seconds.
			we.mre.WaitOne(!CommunicationSection.Instance.TimeoutEnabled
				? DateTimeUtil.TS_MINUTES_01
				: TimeSpan.FromMilliseconds(CommunicationSection.Instance.TimeoutRequest*2));
			// After a timeout the waiter stays queued, and this returns whatever connectionStatus
			// holds, the enum's default since nothing filled it.
			return we.connectionStatus;
		}

		#endregion
	}
}
