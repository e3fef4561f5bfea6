/*
 * Tracks a channel server and an optional room server built from ServerDescriptor objects, and
 * runs a background loop that keeps them connected. OnChannelServer and OnRoomServer turn
 * descriptors into Server objects, switch the current server and close the old connection when its
 * URL or the session differs. MonitorConnection spawns the reconnect worker once per process.
 * ThreadHandler repeatedly calls EstablishChannelConnection and EstablishRoomConnection, falls
 * back from TCP to HTTP when a TCP attempt leaves a server Offline, and then calls OnEnsured to
 * release callers blocked in WaitForNextEnsure. ForceOffline and ResetConnections drop to offline
 * mode and wake pending TCP requests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Framework.Net;
using Drarorel.Framework.Net.Sockets;
using Drarorel.Net.Servers.Endpoint;
using Drarorel.Principal;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Threading;
using Drarorel.Utilities;
using Drarorel.Net;


namespace Drarorel.Net.Servers
{
    internal class ServerManager : IMultiWorkerItem
    {
        /// <summary>
        /// Static, so only the first instance on which MonitorConnection runs with auto-reconnect
        /// enabled is ever spawned as the reconnect worker.
        /// </summary>
        private static bool initialized;
        /// <summary>
        /// Checked only at the top of ThreadHandler's outer loop. ThreadHandler also sets it on
        /// thread abort, on interrupt and on a Quitting status.
        /// </summary>
        private bool stopped;
        /// <summary>The reconnect thread; its own ping does not wait for its own check.</summary>
        private Thread thread;

        /// <summary>
        /// The first channel server ever processed. CurrentServer falls back to it whenever
        /// channelCurrent is null, for example after ResetConnections with forcingOffline.
        /// </summary>
        private Server channelDefault;
        private Server channelCurrent;
        private Server roomCurrent;

        /// <summary>
        /// Descriptors are kept so ThreadHandler can rebuild servers over HTTP after a failed TCP
        /// attempt.
        /// </summary>
        private ServerDescriptor channelDescriptor;
        private ServerDescriptor roomDescriptor;

        /// <summary>
        /// Callers waiting in WaitForNextEnsure. The list is guarded by locking itself and is
        /// drained by OnEnsured after each reconnect pass.
        /// </summary>
        private List<WaitEnsure> toNotify = new List<WaitEnsure>();

        /// <summary>
        /// One blocked caller. OnEnsured fills connectionChanged and connectionStatus before
        /// setting mre, so the waiter reads them only after its wait returns.
        /// </summary>
        private class WaitEnsure
        {
            internal ManualResetEvent mre;
            internal bool connectionChanged;
            internal ConnectionStatus connectionStatus;
            public WaitEnsure()
            {
                this.mre = new ManualResetEvent(false);
            }
        }

        public ServerManager()
            : base()
        {
        }

        #region static methods

        static object syncRoot = new object();
        /// <summary>
        /// Returns null when the entity is missing or the type is Unknown. The default serverType
        /// 0xFF selects 10; callers here pass 10 for channel servers and 11 for room servers.
        /// </summary>
        private static GwServiceEndpoint CreateServiceEndpoint(CommunicatorSettingsBase communicatorSettings, ServerEntity serverEntity, ConnectionType connectionType, Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler, byte serverType = 0xFF)
        {
            if (serverEntity == null || connectionType == ConnectionType.Unknown) return null;
            return new GwServiceEndpoint(serverType == 0xFF ? (byte)10 : serverType,
                                           serverEntity.Url, communicatorSettings.ProtocolVersion, communicatorSettings.contentFormat, connectionType, serverEntity.Ping, onConnectionStateChangedHandler);
        }

        /// <summary>
        /// Same rules as CreateServiceEndpoint. Here 0xFF selects 0, and callers pass 1 for the
        /// channel comet and 2 for the room comet.
        /// </summary>
        private static GwCometEndpoint CreateEventEndpoint(CommunicatorSettingsBase communicatorSettings, ServerEntity.EventServer serverEntity, ConnectionType connectionType, Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler, byte serverType = 0xFF)
        {
            if (serverEntity == null || connectionType == ConnectionType.Unknown) return null;
            return new GwCometEndpoint(serverType == 0xFF ? (byte)0 : serverType, serverEntity.Url, communicatorSettings.ProtocolVersion, communicatorSettings.contentFormat, connectionType, serverEntity.Timeout, serverEntity.CometID, onConnectionStateChangedHandler);
        }

        #endregion


        #region public properties, methods

        public Server CurrentServer { get { return channelCurrent ?? channelDefault; } }
        internal GwServiceEndpoint ServiceEndpoint { get { return this.CurrentServer.serviceEndpoint; } }
        internal GwCometEndpoint CometEndpoint { get { return this.CurrentServer.cometEndpoint; } }

        /// <summary>
        /// With no room server, room endpoint lookups go to the channel server.
        /// </summary>
        public Server CurrentRoomServer { get { return roomCurrent ?? CurrentServer; } }
        public GwServiceEndpoint CurrentRoomServiceEndpoint { get { return this.CurrentRoomServer.serviceEndpoint; } }
        public GwCometEndpoint CurrentRoomCometEndpoint { get { return this.CurrentRoomServer.cometEndpoint; } }

        private void OnServiceEndpointConnectionStateChanged(long communicatorID, ConnectionState oldState, ConnectionState newState)
        {
            if (newState == ConnectionState.Disconnected)
            {
            }
        }

        /// <summary>
        /// Terminates the comet held by the current channel server, passing the ID of the
        /// communicator whose state changed. Disconnecting is handled the same as Disconnected.
        /// </summary>
        private void OnCometEndpointConnectionStateChanged(long communicatorID, ConnectionState oldState, ConnectionState newState)
        {
            if (newState == ConnectionState.Disconnected || newState == ConnectionState.Disconnecting)
            {
                if (this.CometEndpoint != null && this.CometEndpoint.comet != null)
                    this.CometEndpoint.comet.Terminate("CometEndpointDisconnected", communicatorID);
            }
        }

        private void OnRoomCometEndpointConnectionStateChanged(long communicatorID, ConnectionState oldState, ConnectionState newState)
        {
            if (newState == ConnectionState.Disconnected || newState == ConnectionState.Disconnecting)
            {
                if (this.CurrentRoomCometEndpoint != null && this.CurrentRoomCometEndpoint.comet != null)
                    this.CurrentRoomCometEndpoint.comet.Terminate("RoomCometEndpointDisconnected", communicatorID);
            }
        }

        /// <summary>
        /// Skips the attempt when the server is forced offline or already online, and changed stays
        /// false in those cases. Otherwise it connects and makes sure the reconnect worker exists.
        /// </summary>
        private ConnectionStatus EstablishChannelConnection(out string message, bool log, out bool changed)
        {
            changed = false;
            message = null;
            if (this.CurrentServer.connectionStatus == ConnectionStatus.OfflineForced) return ConnectionStatus.OfflineForced;
            if (this.CurrentServer.IsOnline()) return ConnectionStatus.Online;
            var result = this.CurrentServer.EstablishConnection(out message, log, out changed);

            this.MonitorConnection();

            return result;
        }

        private ConnectionStatus EstablishRoomConnection(out string message, bool log, out bool changed)
        {
            changed = false;
            message = null;
            // Without a room server it reports the channel's status and makes no attempt.
            if (this.roomCurrent == null) return channelCurrent.connectionStatus;
            if (this.roomCurrent.connectionStatus == ConnectionStatus.OfflineForced) return ConnectionStatus.OfflineForced;
            if (this.roomCurrent.IsOnline()) return ConnectionStatus.Online;
            var result = this.roomCurrent.EstablishConnection(out message, log, out changed);

            this.MonitorConnection();

            return result;
        }

        /// <summary>
        /// A null descriptor is ignored. The first server built becomes channelDefault before the
        /// switch, so SetCurrentChannelServer sees a non-null current server when called from here.
        /// </summary>
        internal void OnChannelServer(CommunicatorSettingsBase communicatorSettings, ServerDescriptor descriptor, bool sessionChanged, bool establishConnection = false)
        {
            if (descriptor == null) return;
            this.channelDescriptor = descriptor;
            var channelServer = this.ProcessChannelDescriptor(communicatorSettings, this.channelDescriptor);
            if (channelDefault == null) channelDefault = channelServer;
            SetCurrentChannelServer(channelServer, sessionChanged, establishConnection);
        }

        /// <summary>
        /// A null descriptor clears roomDescriptor and closes the room server's connection.
        /// Otherwise the room server is built preferring TCP, and ThreadHandler switches it to HTTP
        /// if the TCP attempt leaves it Offline.
        /// </summary>
        internal void OnRoomServer(CommunicatorSettingsBase communicatorSettings, ServerDescriptor descriptor, bool establishConnection = false)
        {
            if (descriptor == null)
            {
                this.roomDescriptor = null;
                if (this.roomCurrent != null) this.roomCurrent.CloseConnection();
                return;
            }

            this.roomDescriptor = descriptor;
            var roomServer = this.ProcessRoomDescriptor(communicatorSettings, this.roomDescriptor, ConnectionType.Tcp);
            SetCurrentRoomServer(roomServer, establishConnection);
        }

        /// <summary>
        /// Does nothing when auto-reconnect is disabled. The lock makes the spawn happen once, even
        /// if several threads establish connections at the same moment.
        /// </summary>
        internal void MonitorConnection()
        {
            if (!CommunicationSection.Instance.ConnectionAutoReconnect) return;
            lock (syncRoot)
            {
                if (!initialized)
                {
                    ThreadMultiworkerEmulator.Spawn(this);
                    initialized = true;
                }
            }
        }

        /// <summary>
        /// Forcing sets OfflineForced on both the default and the current channel server. Only on
        /// the first transition does it reset the application framework with
        /// ResetFlags.ForceOffline and raise the status change, so repeated calls add nothing.
        /// Releasing sets only the current server to Offline, which lets EstablishChannelConnection
        /// try again.
        /// </summary>
        public void ForceOffline(bool force)
        {
            if (force)
            {
                Logger.WriteDebug("ApplicationFramework.ForceOffline", "Forcing offline mode.");
                var oldConnectionStatus = CurrentServer.connectionStatus;
                SetConnectionStatus(ConnectionStatus.OfflineForced);
                if (oldConnectionStatus != ConnectionStatus.OfflineForced)
                {
                    var appFramework = ApplicationManager.Get<ApplicationFrameworkCore>();
                    appFramework.Reset(ResetFlags.ForceOffline);

                    ContextContainer.OnConnectionStatusChanged(oldConnectionStatus, ConnectionStatus.OfflineForced);
                }
            }
            else
            {
                CurrentServer.SetConnectionStatus(ConnectionStatus.Offline);
            }
        }

        /// <summary>
        /// Wakes pending TCP requests first, then closes the current server. With forcingOffline
        /// the current channel is dropped, so CurrentServer reverts to channelDefault, and that
        /// server is closed as well.
        /// </summary>
        public void ResetConnections(bool forcingOffline)
        {
            TcpManager.Reset();
            if(this.CurrentServer != null)
                this.CurrentServer.CloseConnection();

            if (forcingOffline)
            {
                channelCurrent = null;

                if (this.CurrentServer != null)
                    this.CurrentServer.CloseConnection();
            }
        }

        private void SetConnectionStatus(ConnectionStatus connectionStatus)
        {
            if (this.channelDefault != null) this.channelDefault.SetConnectionStatus(connectionStatus);
            if (this.channelCurrent != null) this.channelCurrent.SetConnectionStatus(connectionStatus);
        }

        /// <summary>
        /// The previous server is captured before replacement, because CurrentServer points at the
        /// new one afterwards. It is closed when the session changed or its URL differs. With
        /// establishConnection, the caller blocks until the reconnect loop's next pass reports a
        /// status.
        /// </summary>
        private void SetCurrentChannelServer(Server channelServer, bool sessionChanged, bool establishConnection = false)
        {
            var currentServer = this.CurrentServer;
            this.channelCurrent = channelServer;

            if (sessionChanged || !currentServer.UrlEquals(channelServer))
                currentServer.CloseConnection();

            MonitorConnection();

            if (establishConnection && this.CurrentServer.connectionStatus != ConnectionStatus.Online)
            {
                Logger.WriteDebug("ServerManager.SetCurrentChannelServer", "New channel server requires connection now! (change from " + currentServer.serviceEndpoint.Uri + " to " + channelServer.serviceEndpoint.Uri + " session changed: " + sessionChanged + ")");
                this.WaitForNextEnsure(null);
            }
        }

        /// <summary>
        /// A null server leaves the room setup unchanged. Unlike the channel case, the old room
        /// server is closed only when its URL differs.
        /// </summary>
        private void SetCurrentRoomServer(Server roomServer, bool establishConnection = false)
        {
            if (roomServer == null)
                return;

            var oldRoomServer = this.roomCurrent;
            this.roomCurrent = roomServer;

            if (oldRoomServer != null && !oldRoomServer.UrlEquals(roomServer))
            {
                oldRoomServer.CloseConnection();
            }

            MonitorConnection();

            if (establishConnection && this.roomCurrent.connectionStatus != ConnectionStatus.Online)
            {
                Logger.WriteDebug("ServerManager.SetCurrentRoomServer", "New room server requires connection now! (change from " + (oldRoomServer == null? "none" : oldRoomServer.serviceEndpoint.Uri) + " to " + roomServer.serviceEndpoint.Uri + ")");
                this.WaitForNextEnsure(null);
            }
        }

        /// <summary>
        /// Builds candidate servers for both transports and picks the preferred one, falling back
        /// to the other when the preferred one is missing. Only the HTTP candidate gets a comet
        /// endpoint. Any other preferred type, or no candidate at all, throws ArgumentException.
        /// Example: preferred Tcp with only Http described returns the HTTP server.
        /// </summary>
        private Server ProcessRoomDescriptor(CommunicatorSettingsBase communicatorSettings, ServerDescriptor descriptor, ConnectionType prefferedConnectionType)
        {
            var httpServer = null as Server;
            var tcpServer = null as Server;
            var result = null as Server;

            if (descriptor.Http != null)
            {
                httpServer = new Server
                {
                    serviceEndpoint = ServerManager.CreateServiceEndpoint(communicatorSettings, descriptor.Http, ConnectionType.Http, this.OnServiceEndpointConnectionStateChanged, 11),
                    cometEndpoint = ServerManager.CreateEventEndpoint(communicatorSettings, descriptor.Http.Events, ConnectionType.Http, this.OnRoomCometEndpointConnectionStateChanged, 2)
                };
            }

            if (descriptor.Tcp != null)
            {
                tcpServer = new Server
                {
                    serviceEndpoint = ServerManager.CreateServiceEndpoint(communicatorSettings, descriptor.Tcp, ConnectionType.Tcp, this.OnServiceEndpointConnectionStateChanged, 11),
                };
            }

            switch (prefferedConnectionType)
            {
                case ConnectionType.Http:
                    result = httpServer;
                    if (result == null) result = tcpServer;
                    break;
                case ConnectionType.Tcp:
                    result = tcpServer;
                    if (result == null) result = httpServer;
                    break;
            }

            if (result == null) throw new ArgumentException("Channel server could not be determined from descriptor!");

            return result;
        }

        /// <summary>
        /// Same selection as ProcessRoomDescriptor, but driven by the settings' connection type.
        /// When TCP is wanted but not described, the settings switch to HTTP, so later passes and
        /// ThreadHandler's fallback check agree.
        /// </summary>
        private Server ProcessChannelDescriptor(CommunicatorSettingsBase communicatorSettings, ServerDescriptor descriptor)
        {
            var httpServer = null as Server;
            var tcpServer = null as Server;
            var result = null as Server;

            if (descriptor.Http != null)
            {
                httpServer = new Server
                {
                    serviceEndpoint = ServerManager.CreateServiceEndpoint(communicatorSettings, descriptor.Http, ConnectionType.Http, this.OnServiceEndpointConnectionStateChanged, 10),
                    cometEndpoint = ServerManager.CreateEventEndpoint(communicatorSettings, descriptor.Http.Events, ConnectionType.Http, this.OnCometEndpointConnectionStateChanged, 1),
                };
            }

            if (descriptor.Tcp != null)
            {
                tcpServer = new Server
                {
                    serviceEndpoint = ServerManager.CreateServiceEndpoint(communicatorSettings, descriptor.Tcp, ConnectionType.Tcp, this.OnServiceEndpointConnectionStateChanged, 10),
                };
            }

            switch (communicatorSettings.connectionType)
            {
                case ConnectionType.Http:
                    result = httpServer;
                    if (result == null) result = tcpServer;
                    break;
                case ConnectionType.Tcp:
                    result = tcpServer;
                    if (result == null)
                    {
                        result = httpServer;
                        communicatorSettings.ChangeConnectionType(ConnectionType.Http);
                    }
                    break;
            }

            if (result == null) throw new ArgumentException("Channel server could not be determined from descriptor!");

            return result;
        }

        /// <summary>
        /// The outer loop runs until stopped and sleeps one second per round. The inner loop checks
        /// connections every 100 ms while the application is Running, UserConnecting or
        /// UserConnected. A pass runs when the reconnect interval has passed or a caller is waiting
        /// in toNotify, so a waiter need not sit out a full interval. Exceptions inside a pass are
        /// logged and the loop continues.
        /// </summary>
        public void ThreadHandler()
        {
            var connectAutoReconnectInteval = CommunicationSection.Instance.ConnectionAutoReconnectInterval;
            var nextTick = DateTime.MinValue;
            // Recorded so WaitForNextEnsure can recognize calls made on this thread, such as the
            // room fallback below, and return at once instead of waiting for a pass that cannot
            // run.
            thread = Thread.CurrentThread;

            while (!stopped)
            {
                try
                {
                    while (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Running ||
                        ApplicationFrameworkCore.applicationStatus == ApplicationStatus.UserConnecting ||
                        ApplicationFrameworkCore.applicationStatus == ApplicationStatus.UserConnected)
                    {
                        try
                        {
                            bool changed;

                            if (nextTick.SubtractNow().TotalMilliseconds > connectAutoReconnectInteval || toNotify.IsNotNullOrEmpty())
                            {
                                var message = null as string;
                                var cs = this.EstablishChannelConnection(out message, true, out changed);

                                // TCP fallback: the settings switch to HTTP and the channel is
                                // rebuilt from the stored descriptor. It is installed with
                                // sessionChanged true, so the TCP server is closed, and the
                                // connection is tried once more in the same pass.
                                if (cs == ConnectionStatus.Offline && ContextContainer.CommunicatorSettings.connectionType == ConnectionType.Tcp)
                                {
                                    Logger.WriteDebug("ServerManager.ThreadHandler.Channel", "Establish tcp connection failed. Reverting to http...");
                                    ContextContainer.CommunicatorSettings.ChangeConnectionType(ConnectionType.Http);

                                    var channelServer = this.ProcessChannelDescriptor(ContextContainer.CommunicatorSettings, channelDescriptor);
                                    this.SetCurrentChannelServer(channelServer, true);

                                    cs = this.EstablishChannelConnection(out message, true, out changed);
                                    Logger.WriteDebug("ServerManager.ThreadHandler.Channel", "Establish tcp connection failed. Reverting to http with connectionStatus: " + cs.ToString());
                                }

                                if (this.roomCurrent != null)
                                {
                                    var roomConnectionState = this.EstablishRoomConnection(out message, true, out changed);
                                    if (roomConnectionState == ConnectionStatus.Offline && this.roomCurrent.serviceEndpoint != null && this.roomCurrent.serviceEndpoint.ConnectionType == ConnectionType.Tcp)
                                    {
                                        Logger.WriteDebug("ServerManager.ThreadHandler.Room", "Establish tcp connection failed. Reverting to http...");

                                        var roomServer = this.ProcessRoomDescriptor(ContextContainer.CommunicatorSettings, this.roomDescriptor, ConnectionType.Http);
                                        // Passing establishConnection true reaches
                                        // WaitForNextEnsure on this thread, which returns
                                        // immediately.
                                        this.SetCurrentRoomServer(roomServer, true);

                                        roomConnectionState = this.EstablishRoomConnection(out message, true, out changed);
                                        Logger.WriteDebug("ServerManager.ThreadHandler.Room", "Establish tcp connection failed. Reverting to http with connectionStatus: " + roomConnectionState.ToString());
                                    }
                                }

                                // changed comes from the last Establish call in this pass, which
                                // is the room's when a room server is set. cs is always the
                                // channel status.
                                nextTick = DateTime.UtcNow;
                                OnEnsured(changed, cs);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteError(ex);
                        }
                        finally
                        {
                            Thread.Sleep(100);
                        }
                    }

                    // A Resuming status gets one channel attempt and wakes waiters with changed
                    // forced to true.
                    if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Resuming)
                    {
                        bool changed;
                        var message = null as string;
                        var cs = EstablishChannelConnection(out message, true, out changed);
                        OnEnsured(true, cs);
                    }
                }
                catch (ThreadAbortException)
                {
                    this.stopped = true;
                }
                catch (ThreadInterruptedException)
                {
                    this.stopped = true;
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                }
                finally
                {
                    Thread.Sleep(1000);
                }

                // Quitting ends the loop after the current round.
                if (ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Quitting)
                {
                    this.stopped = true;
                }
            }
        }

        /// <summary>
        /// The unlocked emptiness check is only a fast exit. Under the lock the list is walked from
        /// the end, so RemoveAt never shifts an entry not yet visited. Example: three waiters are
        /// signalled at indexes 2, 1 and 0, and the list ends empty.
        /// </summary>
        private void OnEnsured(bool changed, ConnectionStatus cs)
        {
            if (toNotify.IsNullOrEmpty())
                return;

            lock (toNotify)
            {
                var count = toNotify.Count;
                for (var i = count - 1; i >= 0; i--)
                {
                    toNotify[i].connectionChanged = changed;
                    toNotify[i].connectionStatus = cs;
                    toNotify[i].mre.Set();
                    toNotify.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// On the reconnect thread it returns the current status at once. Otherwise it registers
        /// and waits TimeoutConnect plus 5000 ms when timeouts are enabled, or
        /// DateTimeUtil.TS_MINUTES_01 when they are not. On timeout it returns the field's default
        /// status, and the entry stays in toNotify until the next OnEnsured signals it.
        /// </summary>
        internal ConnectionStatus WaitForNextEnsure(ICommunicationProvider provider)
        {
            if (Thread.CurrentThread == thread) return this.CurrentServer.connectionStatus;
            var waitEnsure = new WaitEnsure();
            lock (toNotify) toNotify.Add(waitEnsure);
            waitEnsure.mre.WaitOne(CommunicationSection.Instance.TimeoutEnabled ? TimeSpan.FromMilliseconds(CommunicationSection.Instance.TimeoutConnect + 5000) : DateTimeUtil.TS_MINUTES_01);
            return waitEnsure.connectionStatus;
        }
        #endregion // public methods

        /// <summary>
        /// Resumes the comet and always returns null.
        /// </summary>
        internal Runtime.Services.ServiceError ResumeComet(bool notifyFirstCallResult)
        {
			Comet.Resume ();
			return null;
        }
		#region IMultiWorkItem

		/// <summary>
		/// Setting this to true stops ThreadHandler only when the outer loop next checks it. That
		/// happens after the inner loop ends, once the application leaves Running, UserConnecting
		/// and UserConnected.
		/// </summary>
		public bool Stopped { get { return stopped; } set { stopped = value; } }
		
		#endregion
	}
}
