/*
 * Provides the settings that communicators share: each instance keeps its own protocol version,
 * content format and connection type, taken either from CommunicationSection.Instance or from
 * constructor arguments. Every connection-related member delegates to one static ServerManager,
 * which is created lazily the first time Manager is read. As a result, all settings instances see
 * the same servers and the same connection status. GetDescriptorFromConfig builds a descriptor
 * from the configured HTTP and TCP URIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarorel.Net;
using Drarorel.Principal;
using Drarorel.Net.Servers;
using Drarorel.Runtime.Services;
using Drarorel.Runtime.Security;
using Drarorel.Collections;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Runtime.Data;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Framework.Net
{
    public abstract class CommunicatorSettingsBase : ICommunicatorSettings
    {
        private static ServerManager manager;
        private static object syncRoot = new object();

        /// <summary>
        /// Builds a descriptor with two entities in a fixed order, HTTP first and then TCP, both
        /// read from the configuration section and both paired with DateTimeUtil.TS_SECONDS_20.
        /// </summary>
        protected internal static ServerDescriptor GetDescriptorFromConfig()
        {
            List<ServerEntity> entities = new List<ServerEntity>();
            entities.Add(new ServerEntity(CommunicationSection.Instance.HttpUri, DateTimeUtil.TS_SECONDS_20));
            entities.Add(new ServerEntity(CommunicationSection.Instance.TcpUri, DateTimeUtil.TS_SECONDS_20));
            return new ServerDescriptor(entities);
        }

        protected int protocolVersion;
        protected internal ContentFormat contentFormat;
        protected internal ConnectionType connectionType;

        /// <summary>
        /// Reads all three values from CommunicationSection.Instance, so that section must be
        /// available whenever a subclass is constructed this way.
        /// </summary>
        protected CommunicatorSettingsBase()
        {
            connectionType = CommunicationSection.Instance.PreferredConnection;
            contentFormat = CommunicationSection.Instance.ContentFormat;
            protocolVersion = CommunicationSection.Instance.ProtocolVersion;
        }

        protected CommunicatorSettingsBase(string defaultServerUrl, ContentFormat contentFormat, int protocolVersion)
        {
            connectionType = StringUtil.Contains(defaultServerUrl, "tcp") ? ConnectionType.Tcp : ConnectionType.Http;
            this.contentFormat = contentFormat;
            this.protocolVersion = protocolVersion;
        }
        #region ICommunicatorSettings.cs

        /// <summary>
        /// Reads the status of the shared manager's current server, so every settings instance
        /// reports the same value.
        /// </summary>
        public ConnectionStatus ConnectionStatus
        {
            get { return Manager.CurrentServer.connectionStatus; }
        }

        public int ProtocolVersion
        {
            get { return protocolVersion; }
        }

        public ContentFormat ContentFormat
        {
            get { return contentFormat; }
        }

        public ConnectionType ConnectionType
        {
            get { return connectionType; }
        }

        public IServer CurrentServer
        {
            get { return Manager.ServiceEndpoint; }
        }

        public IServer EventServer
        {
            get { return Manager.CometEndpoint; }
        }

        public void ResetConnections(ResetFlags flags)
        {
            // Only the ForceOffline bit of the flags is passed on, as a boolean; other flags have
            // no effect here.
            Manager.ResetConnections(((flags & ResetFlags.ForceOffline) == ResetFlags.ForceOffline));
        }

        /// <summary>
        /// Blocks on the manager's next ensure pass with no provider and without reconnecting the
        /// user, then reads the status from the current server instead of using the value
        /// WaitForNextEnsure returns.
        /// </summary>
        public ConnectionStatus EstablishConnection(bool log = true)
        {
            WaitForNextEnsure(null, false);
            return Manager.CurrentServer.connectionStatus;
        }
        public void ForceOffline(bool force)
        {
            Manager.ForceOffline(force);
        }

        #endregion

        /// <summary>
        /// Hands the descriptor and this instance to the shared manager; the establishConnection
        /// flag is passed through unchanged.
        /// </summary>
        public void Update(ServerDescriptor descriptor, bool sessionChanged, bool establishConnection=false)
        {
            Manager.OnChannelServer(this, descriptor, sessionChanged, establishConnection);
        }

        /// <summary>
        /// Changes only this instance's stored preference; it does not reset or reopen any existing
        /// connection by itself.
        /// </summary>
        protected internal void ChangeConnectionType(ConnectionType newType)
        {
            connectionType = newType;
        }

        internal ConnectionStatus WaitForNextEnsure(ICommunicationProvider provider, bool reconnectUser)
        {
            return Manager.WaitForNextEnsure(provider, reconnectUser);
        }

        /// <summary>
        /// On first access InstanceUtil.Create is called with the static field by reference; once
        /// the field is set, later reads return the stored manager without calling Create again.
        /// </summary>
        internal static ServerManager Manager
        {
            get { return manager ?? InstanceUtil.Create<ServerManager>(ref manager); }
        }
    }
}
