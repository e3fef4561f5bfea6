/*
 * Opens a TLS-over-TCP connection to the host and port of a URI and hands the encrypted stream to
 * callers. Init stores the target and a state-change callback, and it must run before Connect,
 * because Connect reads uri. Connect resolves the host, tries each address in turn and wraps the
 * first socket that connects in an SslStream. Every state change goes through SetConnectionState,
 * which queues the callback on the thread pool. Close, RaiseError, RaiseTimeout and Dispose share
 * the socket, stream, active flag and err field. Close ends in Dispose(true), which always leaves
 * the state at NotConnected.
 */
#region Using Directives

using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.IO;
using Drarorel.Collections;
using Drarorel.Communication;
using Drarorel.Net;
using Drarorel.Utilities;
using Drarorel.Diagnostics;

using Drarorel.Framework.Net;


#endregion

namespace Drarorel.Net.Http
{
    public class SecureTcpClientWrap : IHttpsCommunicator
    {
        /// <summary>
        /// Passed to Socket.Close, which waits up to this many seconds for unsent data before
        /// releasing the socket.
        /// </summary>
        protected const int closeTimeoutSeconds = 5;

        /// <summary>
        /// Set once in the constructor and passed to the state callback and to
        /// ConnectionManager.OnEndAction.
        /// </summary>
        private long id;
        protected Uri uri;
        protected Socket socket;
        protected System.IO.Stream stream;
        /// <summary>
        /// True only while a connection attempt has succeeded; Dispose(false) uses it to decide
        /// whether there is anything to tear down.
        /// </summary>
        protected bool active;
        /// <summary>
        /// Stays Success until Close replaces it with Fault or RaiseTimeout sets TimedOut; Connect
        /// reads it to choose which exception to throw.
        /// </summary>
        protected SocketError err = SocketError.Success;
        private byte serverTypeID;
        protected ConnectionState connectionState;
        protected Drarorel.Framework.Net.Communicator.ConnectionStateChangedDlg connectionStateChangedHandler;

        /// <summary>
        /// Shared by all instances; each constructor takes its next value through
        /// InterlockedUtil.Increment.
        /// </summary>
        protected static int idCtr = 0;

        public SecureTcpClientWrap()
        {
            this.id = InterlockedUtil.Increment(ref idCtr);
            this.connectionState = ConnectionState.NotConnected;
        }

        public long ID { get { return this.id; } }
        public Uri Uri { get { return this.uri; } }
        public byte ServerTypeID { get { return this.serverTypeID; } }
        public ConnectionState ConnectionState { get { return this.connectionState; } }
        /// <summary>
        /// False before Connect and after any teardown, because those paths set socket to null.
        /// </summary>
        public bool Connected { get { return null != this.socket && (this.socket.Connected); } }
        public SocketError Error
        {
            get { return err; }
            set { err = value; }
        }


        /// <summary>
        /// Calls Dispose(false), which does nothing unless the connection is active and its state
        /// compares no greater than Closed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( false );
        }

        public void Init(Uri uri, byte serverTypeID,
            Drarorel.Framework.Net.Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler)
        {
            this.uri = uri;
            this.serverTypeID = serverTypeID;

            this.connectionStateChangedHandler = onConnectionStateChangedHandler;
        }

        /// <summary>
        /// Returns Connected on success; on any failure it closes the connection and throws instead
        /// of returning. fallbackData collects diagnostic entries under short keys along the way.
        /// </summary>
        public ConnectionState Connect( out string message, out ConnectionFallbackData fallbackData )
        {
            message = null;
            fallbackData = new ConnectionFallbackData();
            this.active = false;

            Exception exOut = null;
            System.Net.IPAddress resolvedAddress = null;
            System.Net.IPAddress[] addresses = null;
            try
            {

                // A stream left over from an earlier Connect is dropped first, so a reused
                // instance never keeps the old TLS session.
                if( this.stream != null ) 
                {
                    stream.Dispose();
                    stream = null;
                }

                this.SetConnectionState( ConnectionState.Connecting );


                fallbackData.Add("40", uri.Host + ":" + uri.Port);

				addresses = Dns.GetHostAddresses(uri.Host);
				if (CollectionUtil.IsNullOrEmpty (addresses)) {
					fallbackData.Add ("01", 0);
					throw new SocketException ((int)SocketError.HostNotFound);
				}
			
				// The loop builds the address list in reverse order, each entry followed by ';';
				// for addresses A and B it yields "B;A;".
				var usableList = new Collection<IPAddress> (addresses);
				var hostString = string.Empty;
				for (int i = usableList.Count - 1; i > -1; i--)
					hostString += usableList [i] + ";";

                fallbackData.Add( "50", hostString );

                if( CollectionUtil.IsNullOrEmpty( addresses ) )
                {
                    fallbackData.Add( "01", 1 );
                    throw new SocketException((int)SocketError.HostNotFound);
                }

				// Tries addresses in resolver order. The previous attempt's socket is closed,
				// ignoring errors, and the finally block creates a fresh socket even when that
				// close throws.
				foreach (var address in usableList) {
					try {
						if (null != this.socket) {
							this.socket.Close (SecureTcpClientWrap.closeTimeoutSeconds);
						}
					} catch (Exception) {
					} finally {
						this.socket = new Socket (address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
						// Send and receive timeouts are in milliseconds, so blocking calls give up
						// after 60 seconds.
						this.socket.SendTimeout = 60000;
						this.socket.ReceiveTimeout = 60000;

						try {
							this.socket.Blocking = true;
							this.socket.NoDelay = true;
							this.socket.SendBufferSize = 4096;
							this.socket.ReceiveBufferSize = 4096;
						} catch (Exception exInitSckt) {
							fallbackData.Add ("02", 2);
							Logger.WriteError (
								exInitSckt,
								"TcpClientWrap.Connect",
								"Error setting socket options!");
							message = "Could not establish connection to url: " + this.uri + Environment.NewLine + "SocketError: " + this.err;
							throw;
						}
					}

					try {
						resolvedAddress = address;

						// TryConnect throws when Socket.Connect fails; the catch below records
						// that exception and the loop moves on to the next address.
						this.active = TryConnect (address);
						if (active)
						{
                            // The NetworkStream owns the socket (second argument true), so
                            // disposing the stream also closes the socket.
                            this.stream = new NetworkStream(socket, true);
						// The validation callback accepts the server certificate only when
						// SslPolicyErrors reports no errors; otherwise AuthenticateAsClient throws
						// and this address counts as failed.
						SslStream sslStream = new SslStream(this.stream, false, 
							(sender, certL1, chain, errors) => errors == SslPolicyErrors.None);

						if (!sslStream.IsAuthenticated)
							sslStream.AuthenticateAsClient(Uri.Host);

						this.stream = sslStream;
                        }
						// Reached only when no exception was thrown, so the loop stops at the
						// first address that connected and authenticated.
						break;
					} catch (Exception exSck) {
						// These three exception types are rethrown at once rather than recorded as
						// a per-address failure.
						if (exSck is ThreadAbortException || exSck is StackOverflowException || exSck is OutOfMemoryException) {
							message = "Could not establish connection to url: " + this.uri + Environment.NewLine + "SocketError: " + this.err;
							throw;
						}

						this.active = false;
						exOut = exSck;
					}
				}
                 
            }
            catch( Exception ex )
            {
                if( ex is ThreadAbortException || ex is StackOverflowException || ex is OutOfMemoryException )
				{
					message = "Could not establish connection to url: " + this.uri + Environment.NewLine + "SocketError: " + this.err;
                    throw;
				}

                // Recorded here and rethrown from the finally block after cleanup.
                exOut = ex;
            }
            finally
            {
                // On failure the finally block closes the connection and throws. A TimedOut err,
                // which only RaiseTimeout sets, wins over the recorded exception. Without either
                // of these it throws NotConnected; for example, an empty address list would end
                // here.
                if (this.active)
                {
                    SetConnectionState(ConnectionState.Connected);
                }
                else
                {
					fallbackData.Add("51", resolvedAddress == null ? "none" : resolvedAddress.ToString());
                    message = "Could not establish connection to url: " + this.uri + Environment.NewLine + "SocketError: " + this.err;
                    // State is still Connecting here, so Close does not return early: it logs and
                    // runs Dispose(true), which ends at NotConnected.
                    Close("connect");

					if( this.err == SocketError.TimedOut )
						throw new SocketException( (int)SocketError.TimedOut);

                    if( exOut != null )
                        throw exOut;
                    else
                        throw new SocketException((int)SocketError.NotConnected);
                }
            } 

            return this.connectionState;
        }

        /// <summary>
        /// Subclasses can override this hook. It returns false only when there is no socket, and a
        /// failed connect surfaces as an exception from Socket.Connect.
        /// </summary>
        protected virtual bool TryConnect(IPAddress address)
        {
            if (this.socket == null)
                return false;

            this.socket.Connect(new IPEndPoint(address, this.uri.Port));

            return true;
        }

        /// <summary>
        /// After a successful Connect this is the SslStream; before Connect or after teardown it is
        /// null.
        /// </summary>
        public virtual Stream GetStream()
        {
            return this.stream;
        }

        /// <summary>
        /// Only checks that a connection and stream exist, and closes the connection and throws
        /// through Close when either is missing; nothing is written here.
        /// </summary>
        public virtual void Send()
        {
            if (!this.Connected)
            {
                this.Close("Send", new SocketException((int)SocketError.NotConnected), true);
                return;
            }

            if( this.stream == null ) 
            {
                this.Close("Send", new ArgumentException("Stream cannot be null during socket.Send() !"), true);
                return;
            }
        }

        public virtual void Send(System.IO.Stream stream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Checks the socket, its connection and the stream in that order, closing and throwing on
        /// the first failure; when all checks pass it returns 0.
        /// </summary>
        public virtual int Receive(long expectedSize = -1)
        {
            if (this.socket == null)
            {
                this.Close("Receive", new ArgumentException("Socket is null for Receive()!"), true);
                return 0;
            }
            else if (!this.socket.Connected)
            {
                this.Close("Receive", new SocketException((int)SocketError.NotConnected), true);
                return 0;
            }

            if( this.stream == null ) 
            {
                this.Close("Receive", new ArgumentException("Stream cannot be null during socket.Receive() !"), true);
                return 0;
            }

            return 0;
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Marks the connection as timed out: err becomes TimedOut and the state becomes Closed,
        /// which is not NotConnected, so a later Close still logs and disposes. Socket close errors
        /// are swallowed and the socket reference is always cleared.
        /// </summary>
        public void RaiseTimeout( int timeoutMilis )
        {
            this.err = SocketError.TimedOut;
            this.active = false;
            this.SetConnectionState( ConnectionState.Closed );

            if( this.stream != null ) 
            {
                stream.Dispose();
                stream = null;
            }
            try
            {
                if (null != this.socket)
                    this.socket.Close(SecureTcpClientWrap.closeTimeoutSeconds);

                this.socket = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With rethrow true and a non-null exception, Close wraps and throws it, unless the state
        /// was already NotConnected.
        /// </summary>
        public void RaiseError(Exception ex, bool rethrow = true)
        {
            this.Close("RaiseError", ex, rethrow);
        }

        /// <summary>
        /// Does nothing when the state is unchanged, so repeated calls such as Dispose's Closed
        /// after Close's Closed raise only one callback.
        /// </summary>
        protected void SetConnectionState(ConnectionState stateNew)
        {
            if( this.connectionState == stateNew ) return;

            var connectionStateOld = this.connectionState;
            this.connectionState = stateNew;

            if( this.connectionStateChangedHandler != null ) 
            {
                var handler = this.connectionStateChangedHandler;
                var id = this.id;
                // The callback runs on the thread pool with the id and both states captured at the
                // moment of the change, so it never blocks the caller; callbacks queued by
                // separate changes are not guaranteed to run in order.
                System.Threading.Tasks.Task.Run(() => handler(id, connectionStateOld, stateNew));
            }
        }

        /// <summary>
        /// Any close through here counts as an error: a Success err becomes Fault before logging.
        /// When the state is already NotConnected it returns at once, neither logging nor throwing.
        /// </summary>
        private void Close(string operation, Exception ex = null, bool throwSocketEx = false)
        {
            if (err == SocketError.Success)
                err = SocketError.Fault;

            if (ConnectionState == ConnectionState.NotConnected)
                return;

            SetConnectionState(ConnectionState.Closed);

            var errorString = ExceptionUtil.ToHeader(ex) + Environment.NewLine
                + "Message: " + ExceptionUtil.ToMessage(ex, false) + Environment.NewLine
            + "Stack: " + ExceptionUtil.ToTrace(ex, false);

            Drarorel.Diagnostics.Logger.WriteTrace("TcpClientWrap.Close",
                "Closing socket connection to uri " + uri + " while performing operation '" + operation + "'." + Environment.NewLine + "Socker err: " + err.ToString() + Environment.NewLine
                + "ConnectionState: " + connectionState.ToString() + Environment.NewLine + " Exception: " + errorString, null, (IHandler)null, LogOutputFlags.File);


            // Passing true skips Dispose's active check, so teardown runs even after a failed
            // Connect where active is false.
            this.Dispose( true );

            if( throwSocketEx && ex != null)
                throw Drarorel.Utilities.ExceptionUtil.Create(ex, new Item("TcpClientOperation", operation));
        }

        /// <summary>
        /// Callers from outside pass false and are ignored unless the connection is active. Stream,
        /// socket and state are cleaned up in a fixed order, and the finally block always clears
        /// active and sets NotConnected, even when OnEndAction or disposing the stream throws.
        /// </summary>
        protected virtual void Dispose( bool fromClose)
        {
            bool closed = false;
            if( !fromClose ) 
            {
                if( !active || this.connectionState > ConnectionState.Closed )
                    return;
            }

            this.SetConnectionState( ConnectionState.Closed );

            try
            {
                // Called before the stream is disposed, on every teardown path through here.
                ConnectionManager.OnEndAction(this.id);
                if( stream != null ) 
                {
                    // Disposing the stream first also closes the socket it owns when Connect
                    // wrapped it, so the Socket.Close below can meet an already closed socket; its
                    // errors are ignored.
                    stream.Dispose();
                    stream = null;
                }

                if (null != this.socket )
                {
                    closed = true;
                    try
                    {
                        this.socket.Close(SecureTcpClientWrap.closeTimeoutSeconds);
                        this.socket = null;
                    }
                    catch( Exception ) { }

                    this.socket = null;
                }
            }
            finally 
            {
                active = false; 
                this.SetConnectionState( ConnectionState.NotConnected );
            }
        }
    }
}
