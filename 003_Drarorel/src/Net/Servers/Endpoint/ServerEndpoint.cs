/*
 * Models a server endpoint that holds at most one communicator at a time. The communicator is
 * taken from ConnectionManager on demand and handed back when the endpoint closes, with a private
 * lock guarding the field. Each instance gets a process-wide ID from an interlocked counter, and
 * equality is by reference. GwServiceEndpoint adds a ping interval. GwCometEndpoint adds a
 * timeout, an ID and a Comet; StartComet registers the Comet, and closing terminates it before the
 * communicator is handed back.
 */
using System;
using Drarorel.Runtime.Services;
using Drarorel.Net.Http;
using Drarorel.Framework.Net;
using Drarorel.Principal;
using System.Threading;

namespace Drarorel.Net.Servers.Endpoint
{
    public abstract class GwEndpoint : IServer, IEquatable<IServer>
    {
        #region inner classes
        public delegate void ConnectionStateChangedDlg(ConnectionState oldState, ConnectionState newState);
        #endregion inner classes

        #region fields
        /// <summary>
        /// Shared counter for IDs, incremented atomically, so the first endpoint gets 1, the next
        /// 2, and so on, even when endpoints are created on several threads.
        /// </summary>
        protected static int sCtr;
        protected int id;

        private byte serverType;

        protected string url;
        protected int protocolVersion;

        protected ContentFormat contentFormat;
        protected ConnectionType connectionType;

        private object syncRoot = new object();
        protected ICommunicator connection;
        #endregion fields


        #region events
        /// <summary>
        /// The handler is stored here for state changes; nothing in this class invokes it.
        /// </summary>
        internal ConnectionStateChangedDlg connectionStateChangedHandler;
        #endregion events
        public GwEndpoint(byte serverType, string url, int protocolVersion, ContentFormat contentFormat, ConnectionType connectionType, 
            ConnectionStateChangedDlg onConnectionStateChangedHandler)
        {
            id = Interlocked.Increment(ref sCtr);
            this.serverType = serverType;
            this.url = url;
            this.protocolVersion = protocolVersion;
            this.contentFormat = contentFormat;
            this.connectionType = connectionType;
            this.connectionStateChangedHandler = onConnectionStateChangedHandler;
        }

        #region IServer.cs
        public int ID
        {
            get { return id; }
        }
        public string Uri
        {
            get { return url; }
        }

        public ContentFormat ContentFormat
        {
            get { return contentFormat; }
        }

        public ConnectionType ConnectionType
        {
            get { return connectionType; }
        }

        /// <summary>
        /// Returns the same url as Uri; no separate secured address is stored.
        /// </summary>
        public string SecuredUri
        {
            get { return url; }
        }

        public byte TypeID
        {
            get { return serverType; }
        }

        /// <summary>
        /// Returns -1 when no communicator is held; GetConnection(false) is used, so reading this
        /// property never takes a communicator from ConnectionManager.
        /// </summary>
        public long CommunicatorID
        {
            get
            {
                ICommunicator communicator = this.GetConnection(false);
                if (communicator == null) return -1;
                return communicator.ID;
            }
        }

        #endregion

        /// <summary>
        /// Returns the held communicator; if none is held and create is true, it pops one from
        /// ConnectionManager and keeps it. With create false and none held, it returns null and the
        /// field stays null. The lock keeps two callers from popping two communicators for the same
        /// endpoint.
        /// </summary>
        public ICommunicator GetConnection(bool create = true)
        {
            lock (syncRoot)
            {
                ICommunicator c = this.connection;

                if (c == null)
                {
                    this.connection = (create) ? c = ConnectionManager.Pop(this) : null;
                }

                return c;
            }
        }

        /// <summary>
        /// No held communicator counts as Disconnected; otherwise the communicator's own state is
        /// reported.
        /// </summary>
        public ConnectionState GetConnectionState()
        {
            lock (syncRoot)
            {
                if (this.connection == null) return ConnectionState.Disconnected;
                else return this.connection.ConnectionState;
            }
        }

        /// <summary>
        /// Hands the held communicator back to ConnectionManager, then clears the field so that the
        /// next GetConnection with create true pops a fresh one.
        /// </summary>
        public virtual void CloseConnection()
        {
            lock (syncRoot)
            {
                ConnectionManager.Push(this, this.connection);
                this.connection = null;
            }
        }

        /// <summary>
        /// Compares identity only, so two endpoints with the same URL and type are still unequal.
        /// </summary>
        public bool Equals(IServer other)
        {
            return ReferenceEquals(this, other);
        }
    }

    internal class GwServiceEndpoint : GwEndpoint
    {
        /// <summary>
        /// Ping interval for this service endpoint; this class only stores it.
        /// </summary>
        internal TimeSpan ping;

        public GwServiceEndpoint(byte serverType, string url, int protocolVersion, ContentFormat contentFormat, ConnectionType connectionType, TimeSpan ping, 
            ConnectionStateChangedDlg onConnectionStateChangedHandler)
            : base(serverType, url, protocolVersion, contentFormat, connectionType, onConnectionStateChangedHandler)
        {
            this.ping = ping;
        }      
    }

    internal class GwCometEndpoint : GwEndpoint
    {
        internal TimeSpan timeout;
        internal string cometID;

        internal Comet comet;

        public GwCometEndpoint(byte serverType, string url, int protocolVersion, ContentFormat contentFormat, ConnectionType connectionType, TimeSpan timeout, string cometID, ConnectionStateChangedDlg onConnectionStateChangedHandler)
            : base(serverType, url, protocolVersion, contentFormat, connectionType, onConnectionStateChangedHandler)
        {
            this.timeout = timeout;
            this.cometID = cometID;
            comet = new Comet();
        }

         public override void CloseConnection()
        {
            // Terminates the comet first, then runs the base close, which returns the communicator
            // to ConnectionManager and clears the field.
            comet.Terminate("CometEndpointCloseConnection");
            base.CloseConnection();
        }

        /// <summary>
        /// Registers the comet with the given server, using the timeout and comet ID fixed at
        /// construction; each endpoint creates its Comet once, in its constructor.
        /// </summary>
        public void StartComet(Server gwServer)
        {
            comet.Register(gwServer, timeout, cometID);
        }
    }
   
}
