/*
 * Holds per-instance connection settings (connection type, content format, protocol version and
 * latency) and sends every server question and command to one static ServerManager that all
 * instances share. The parameterless constructor reads all three settings from
 * CommunicationSection. The other constructor takes them from its arguments and infers the
 * connection type from the default URL. Update, UpdateRoom, ResetConnections, ForceOffline and the
 * waiting methods pass this object, or the request, on to the manager. The endpoint and status
 * getters read the manager's current server state at the moment they are called, so successive
 * reads can differ after a reconnect.
 */
using System;
using System.Xml.Serialization;
using Drarorel.Core;
using Drarorel.Principal;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Serialization;
using Drarorel.Net;
using Drarorel.Runtime.Services;
using Drarorel.Runtime;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Threading;
using Drarorel.Net.Servers;
using Drarorel.Utilities;
using System.Collections.Generic;

namespace Drarorel.Framework.Net
{
    public abstract class CommunicatorSettingsBase : ICommunicatorSettings
    {
        /// <summary>
        /// Shared by every settings instance and created lazily on first use through Manager.
        /// </summary>
        private static ServerManager manager;
        private static object syncRoot = new object();

        #region fields

        protected int protocolVersion;
        protected internal ContentFormat contentFormat;

        protected internal ConnectionType connectionType;

        private int latency;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes all three settings from the CommunicationSection singleton, so instances built
        /// this way all start identical.
        /// </summary>
        protected CommunicatorSettingsBase()
        {
            this.connectionType = CommunicationSection.Instance.PreferredConnection;
            this.contentFormat = CommunicationSection.Instance.ContentFormat;
            this.protocolVersion = CommunicationSection.Instance.ProtocolVersion;
        }

        protected CommunicatorSettingsBase(string defaultServerUrl, ContentFormat contentFormat, int protocolVersion)
        {
            this.connectionType =
                StringUtil.Contains(defaultServerUrl, "tcp") ? ConnectionType.Tcp : ConnectionType.Http;

            this.contentFormat = contentFormat;
            this.protocolVersion = protocolVersion;
        }

        #endregion
        
        internal static ServerManager Manager
        {
            get
            {
                // Once the field is assigned, the null-coalescing check skips the
                // InstanceUtil.Create call. Only the first access builds the instance.
                return manager ?? InstanceUtil.Create(ref manager);
            }
        }

        /// <summary>
        /// Builds a descriptor with exactly one server: the configured HttpUri, paired with the
        /// DateTimeUtil.TS_SECONDS_20 span.
        /// </summary>
        protected internal static ServerDescriptor GetDescriptorFromConfig()
        {
            List<ServerEntity> servers = new List<ServerEntity>()
            {
                new ServerEntity(CommunicationSection.Instance.HttpUri, DateTimeUtil.TS_SECONDS_20)
            };

            return new ServerDescriptor(servers);
        }

        #region ICommunicatorSettings Members

        public ConnectionStatus ConnectionStatus
        {
            get { return CommunicatorSettingsBase.Manager.CurrentServer.connectionStatus; }
        }

        public int ProtocolVersion
        {
            get
            {
                return this.protocolVersion;
            }
        }

        public ContentFormat ContentFormat
        {
            get
            {
                return this.contentFormat;
            }
        }

        public ConnectionType ConnectionType
        {
            get 
            {
                return this.connectionType;
            }
        }

        public IServer CurrentServer
        {
            get
            {
                return CommunicatorSettingsBase.Manager.ServiceEndpoint;
            }
        }

        public IServer CurrentRoomServer
        {
            get
            {
                return CommunicatorSettingsBase.Manager.CurrentRoomServiceEndpoint;
            }
        }

        public IServer EventServer
        {
            get
            {
                return CommunicatorSettingsBase.Manager.CometEndpoint;
            }
        }

        public int Latency
        {
            get { return latency; }
            set { latency = value; }
        }

        public void ResetConnections(ResetFlags flags)
        {
            // Only the ForceOffline bit is passed on. For example, flags that include ForceOffline
            // give true, and every other combination gives false.
            CommunicatorSettingsBase.Manager.ResetConnections((flags & ResetFlags.ForceOffline) == ResetFlags.ForceOffline);
        }

        /// <summary>
        /// Blocks until the manager finishes its next ensure pass, then reports the status the
        /// current server has after that pass. The log argument is not read.
        /// </summary>
        public ConnectionStatus EstablishConnection(bool log = true)
        {
            this.WaitForNextEnsure(null);
            return CommunicatorSettingsBase.Manager.CurrentServer.connectionStatus;
        }

        public void ForceOffline(bool force)
        {
            CommunicatorSettingsBase.Manager.ForceOffline(force);
        }

        /// <summary>
        /// The connection type is changed before the manager is notified, so OnChannelServer sees
        /// the new type when it handles the descriptor. Unknown means the current type is kept.
        /// </summary>
        public void Update(ServerDescriptor descriptor, bool sessionChanged, bool establishConnection = false, ConnectionType preferedConnectionType = ConnectionType.Unknown)
        {
            if (preferedConnectionType != ConnectionType.Unknown)
            {
                this.ChangeConnectionType(preferedConnectionType);
            }

            CommunicatorSettingsBase.Manager.OnChannelServer(this, descriptor, sessionChanged, establishConnection);
        }

        public void UpdateRoom(ServerDescriptor descriptor, bool establishConnection = false)
        {
            CommunicatorSettingsBase.Manager.OnRoomServer(this, descriptor, establishConnection);
        }

        protected internal void ChangeConnectionType(ConnectionType newType)
        {
            if (this.connectionType != newType)
            {
                this.connectionType = newType;
            }
        }
        #endregion

        #region Service activity

        /// <summary>
        /// A TCP caller always gets the manager's current service endpoint in place of the server
        /// it passed in. An HTTP caller gets its own server back unchanged.
        /// </summary>
        public IServer Exchange(IServer server, bool isTcpServer)
        {
            if (isTcpServer)
            {
                return CommunicatorSettingsBase.Manager.CurrentServer.serviceEndpoint;
            }

            return server;
        }

        #region waiting logic

        public ConnectionStatus WaitForNextEnsure(ICommunicationProvider provider)
        {
            return CommunicatorSettingsBase.Manager.WaitForNextEnsure(provider);
        }

        #endregion

        #endregion
    }
}
