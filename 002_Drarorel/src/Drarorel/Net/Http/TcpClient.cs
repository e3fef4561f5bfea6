/*
 * Opens a TCP connection to the host of the Uri given to Init and, for https, wraps it in a TLS
 * stream that GetStream then returns. Init must run before Connect. Connect resolves the host,
 * tries the IPv4 addresses through TryConnect, and reports each state change through
 * SetConnectionState to the handler passed to Init. Connect, RaiseTimeout, Close and Dispose all
 * share the socket, stream, active flag and err, and Close and Dispose end with the client in
 * Unused. Send does nothing, Send(Stream) throws NotSupportedException and Receive returns 0.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Net;
using Drarorel.Utilities;
using System.Threading;
using Drarorel.Framework.Net;

namespace Drarorel.Net.Http
{
    internal partial class TcpClient : IHttpCommunicator
    {
        /// <summary>
        /// Seconds passed to Socket.Close, which gives queued data that long to go out before the
        /// socket shuts.
        /// </summary>
        protected const int closeTimeoutSeconds = 5;

        /// <summary>
        /// Shared by all instances; each constructor takes the next value from it for its id.
        /// </summary>
        protected static int idCtr = 0;

        private long id = 0L;

        protected Uri uri;
        protected Socket socket;
        protected System.IO.Stream stream;
        protected bool active;
        /// <summary>
        /// Last socket error seen. Close turns Success into Fault, RaiseTimeout sets TimedOut, and
        /// Connect reads it to choose which exception to throw.
        /// </summary>
        protected SocketError err = SocketError.Success;

        private byte serverTypeID;
        protected ConnectionState connectionState;
        /// <summary>
        /// Called with the id, the old state and the new state on every change made through
        /// SetConnectionState.
        /// </summary>
        protected Framework.Net.Communicator.ConnectionStateChangedDlg connectionStateChangedHandler;

        public TcpClient()
        {
            // The increment is atomic, so clients built at the same time still get distinct ids;
            // the first client gets 1.
            id = InterlockedUtil.Increment(ref idCtr);
            connectionState = ConnectionState.Unused;
        }

        public long ID
        {
            get { return id; }
        }

        public Uri Uri
        {
            get { return uri; }
        }

        public byte ServerTypeID
        {
            get { return serverTypeID; }
        }

        public ConnectionState ConnectionState
        {
            get { return connectionState; }
        }

        public bool Connected
        {
            // Reflects the socket's state as of its last operation, and is false after a teardown
            // has cleared the socket.
            get { return socket != null && socket.Connected; }
        }

        public SocketError Error
        {
            get { return err; }
            set { err = value; }
        }

        #region Public methods

        /// <summary>
        /// Passing false means Dispose(bool) acts only while the connection is active and not yet
        /// at or beyond Disconnecting.
        /// </summary>
        public void Dispose()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only stores the values; no network work happens until Connect.
        /// </summary>
        public void Init(Uri uri, byte serverTypeID, Framework.Net.Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler)
        {
            this.uri = uri;
            this.serverTypeID = serverTypeID;
            connectionStateChangedHandler = onConnectionStateChangedHandler;
        }

        /// <summary>
        /// Returns Connected on success and throws on every failure, after calling Close.
        /// fallbackData is always null in this implementation.
        /// </summary>
        public ConnectionState Connect(out string message, out Drarorel.Communication.ConnectionFallbackData fallbackData)
        {
            #region Init

            fallbackData = null;
            // Cleared first because the finally block tells success from failure only by this
            // flag.
            active = false;

            Exception exLast = null;
            message = null;

            #endregion Init

            try
            {
                #region Clean up socket

                // if still exists clean up socket
                if (stream != null)
                {
                    // Releases a stream left from an earlier connection before a new socket is
                    // made.
                    stream.Dispose();
                    stream = null;
                }
                SetConnectionState(ConnectionState.Connecting);

                // Runs before any socket exists, so a DNS failure goes straight to the outer catch
                // and then to the failure branch in finally.
                var addresses = Dns.GetHostAddresses(uri.Host);

                // This socket is closed right away below; the finally block then creates the
                // socket that is actually used.
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    if (socket != null)
                    {
                        socket.Close(closeTimeoutSeconds);
                    }
                }
                catch (Exception)
                { }
                finally
                {
                    // Timeouts are in milliseconds, so 600000 gives each blocking send and receive
                    // ten minutes.
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socket.SendTimeout = 600000;
                    socket.ReceiveTimeout = 600000;
                    try
                    {
                        socket.Blocking = true;
                        socket.NoDelay = true;
                        socket.SendBufferSize = 4096;
                        socket.ReceiveBufferSize = 4096;
                    }
                    catch (Exception socketOptionSetEx)
                    {
                        // The rethrow reaches the outer catch, which keeps it as exLast; the
                        // finally block then closes and throws it.
                        Logger.WriteError(socketOptionSetEx, "TcpClientWrap.Connect", "Error setting socket options!", null, 0);
                        message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;
                        throw;
                    }
                }
                #endregion Clean up socket

                // Addresses of other families are skipped. A host that resolves only to IPv6 makes
                // no attempt and ends with a NotConnected SocketException, unless err already held
                // TimedOut.
                foreach (var address in addresses)
                {
                    // use IPV4 only for now (AddressFamily.InterNetwork)
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        try
                        {
                            #region Try to Connect

                            // The socket is passed to NetworkStream with ownership, so disposing
                            // the stream also closes the socket.
                            if (active = TryConnect(address))
                            {
                                stream = new NetworkStream(socket, true);
                            }
                            // Reached whenever TryConnect returns without throwing, so the loop
                            // stops after that attempt. An attempt that throws, such as a connect
                            // timeout, moves on to the next IPv4 address.
                            break;

                            #endregion Try to Connect
                        }
                        catch (Exception exAddress)
                        {
                            // These three exception types are rethrown unchanged instead of being
                            // recorded, so the loop ends at once.
                            if (exAddress is ThreadAbortException || exAddress is StackOverflowException || exAddress is OutOfMemoryException)
                            {
                                message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;
                                throw;
                            }
                            else
                            {
                                exLast = exAddress;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, DNS errors included, is kept in exLast for the finally block.
                if (ex is ThreadAbortException || ex is StackOverflowException || ex is OutOfMemoryException)
                {
                    message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;
                    throw;
                }
                else
                {
                    exLast = ex;
                }
            }
            finally
            {
                // The finally block settles the outcome on every path. An exception thrown here
                // replaces whatever the try or catch had raised.
                if (active)
                {
                    //connection established, but not https, so mark as connected here
                    SetConnectionState(ConnectionState.Connected);

                    // check if https
                    var scheme = uri.Scheme.ToLowerInvariant();
                    // Compares case-insensitively against the already lowered scheme; http and
                    // other schemes keep the plain NetworkStream.
                    if (StringUtil.IsEquals("https", scheme, true))
                    {
                        // The TLS handshake runs only after state is already Connected, so
                        // listeners see Connected before authentication. A handshake failure
                        // closes the connection and throws out of the finally.
                        SslStream ssl = new SslStream(stream);
                        try
                        {
                            if (!ssl.IsAuthenticated)
                            {
                                // The host name from the Uri is the target name checked during
                                // server certificate validation.
                                ssl.AuthenticateAsClient(uri.Host);
                            }
                        }
                        catch (Exception)
                        {
                            Close("connect", null, false);
                            throw;
                        }
                        // From here on GetStream returns the TLS stream, which wraps the
                        // NetworkStream.
                        stream = ssl;
                    }
                }
                else
                {
                    // Close returns early if the state is still Unused, for example when the
                    // failure came before Connecting was set.
                    Close("connect", null, false);

                    message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;

                    // hack for case when called from Terminal TestConnection which wrongly checks ex.SocketErrorCode for SocketException.
                    if (err == SocketError.TimedOut)
                    {
                        // A fresh SocketException lets callers read TimedOut from SocketErrorCode;
                        // exLast is discarded in this case.
                        throw new SocketException((int)SocketError.TimedOut);
                    }
                    else
                    {
                        // Set only when the failure was not a timeout.
                        err = SocketError.ConnectionRefused;

                        if (exLast != null)
                        {
                            // Rethrows the last recorded failure, which may come from one address,
                            // from DNS or from socket setup.
                            throw exLast; // keep exception from last try to connect...
                        }
                        else
                        {
                            // Reached when nothing threw and nothing connected, for example when
                            // no IPv4 address was resolved.
                            throw new SocketException((int)SocketError.NotConnected);
                        }
                    }
                }
            }
            // Reached only after success, so the value returned is Connected.
            return connectionState;
        }

        /// <summary>
        /// Connects with CommunicationSection.Instance.TimeoutConnect as the limit. Returns true
        /// once connected and false only when there is no socket. If the wait runs out, it replaces
        /// the socket and throws a TimedOut SocketException.
        /// </summary>
        protected virtual bool TryConnect(IPAddress address)
        {
            if (socket == null)
            {
                return false;
            }

            // Signaled by the connect callback whether the connect succeeded or failed.
            var mre = new ManualResetEvent(false);
            var iar = socket.BeginConnect(address, uri.Port, (IAsyncResult ar) =>
            {
                mre.Set();
            }, null);

            var connected = mre.WaitOne(Drarorel.Diagnostics.Configuration.CommunicationSection.Instance.TimeoutConnect);

            if (connected)
            {
                // EndConnect throws the connect's own error, such as a refusal, which Connect
                // records before trying the next address.
                socket.EndConnect(iar);
            }
            else
            {
                try
                {
                    // Closing the socket ends the pending connect; errors from the close are
                    // ignored.
                    socket.Close();
                }
                catch { }

                err = SocketError.TimedOut;
                // A fresh socket with Connect's options lets the caller's loop try the next
                // address. If no address connects, Connect's failure branch turns the TimedOut err
                // into a TimedOut SocketException.
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.SendTimeout = 600000;
                socket.ReceiveTimeout = 600000;
                socket.Blocking = true;
                socket.NoDelay = true;
                socket.SendBufferSize = 4096;
                socket.ReceiveBufferSize = 4096;
                // continue with for loop
                throw new SocketException((int)SocketError.TimedOut);
            }
            return connected;
        }

        public virtual System.IO.Stream GetStream()
        {
            return stream;
        }

        public virtual void Send()
        {
        }

        public virtual void Send(System.IO.Stream stream)
        {
            throw new NotSupportedException();
        }

        public virtual int Receive(long expectedSize = -1)
        {
            return 0;
        }

        /// <summary>
        /// Hands the client to ConnectionManager.OnEndAction only when an error has been recorded;
        /// otherwise it does nothing.
        /// </summary>
        public void Reset()
        {
            if (err != SocketError.Success)
            {
                ConnectionManager.OnEndAction(this);
                return;
            }
        }

        /// <summary>
        /// Tears down directly instead of through Close or Dispose, so OnEndAction is not called
        /// and the state stays Disconnecting rather than Unused.
        /// </summary>
        public void RaiseTimeout(int timeoutMilis)
        {
            err = SocketError.TimedOut;
            active = false;
            SetConnectionState(ConnectionState.Disconnecting);
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }

            try
            {
                if (socket != null)
                {
                    socket.Close(closeTimeoutSeconds);
                }
                socket = null;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// When rethrow is true and ex is not null, Close rethrows ex after the teardown.
        /// </summary>
        public void RaiseError(Exception ex, bool rethrow = true)
        {
            Close("RaiseError", ex, rethrow);
        }
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Setting the current state again does nothing: no log entry and no handler call.
        /// </summary>
        protected void SetConnectionState(ConnectionState stateNew)
        {
            if (connectionState == stateNew)
            {
                return;
            }

            var stateOld = connectionState;
            connectionState = stateNew;
            Logger.WriteDebug("TcpClientWrap.SetConnectionState", "Socket connection state of communicatorID " + ID + " changed " + stateOld + " -> " + stateNew, null, null, LogOutputFlags.None, null);

            if (connectionStateChangedHandler != null)
            {
                // Task.Run runs the handler asynchronously, so listeners may see transitions
                // after later state changes have already happened.
                { var h = connectionStateChangedHandler; System.Threading.Tasks.Task.Run(() => h(id, stateOld, stateNew)); }
            }
        }

        /// <summary>
        /// Fully Closes access to server to free all system resources
        /// </summary>
        private void Close(string operation, Exception ex = null, bool throwSocketEx = false)
        {
            // Already torn down or never connected, so there is nothing to close and nothing is
            // thrown even if asked.
            if (connectionState == ConnectionState.Unused)
            {
                return;
            }

            SetConnectionState(ConnectionState.Disconnecting);

            // Ensures err no longer reads Success once a connection has been closed through this
            // path.
            if (err == SocketError.Success)
            {
                err = SocketError.Fault;
            }

            string exHead = ExceptionUtil.ToHeader(ex) + Environment.NewLine +
                                          "Message: " + ExceptionUtil.ToMessage(ex, false) + Environment.NewLine +
                                          "Stack: " + ExceptionUtil.ToTrace(ex, false);

            Logger.WriteDebug("TcpClientWrap.Close", "Closing socket connection to uri " + uri + " while performing operation '" + operation + "'." + Environment.NewLine +
                      "Socker err: " + err + Environment.NewLine +
                      "ConnectionState: " + connectionState + Environment.NewLine +
                      " Exception: " + exHead, null, null, LogOutputFlags.Trace);

            // Passing fromClose as true skips the active-state guard, so the teardown always runs
            // from here.
            Dispose(true);

            if (throwSocketEx && (ex != null))
            {
                // Marks the client as unrecoverable before rethrowing; the original exception
                // object is thrown unchanged.
                err = SocketError.NoRecovery;
                throw ex; //socket has already been closed, so throw the last exception that lead to the on going communication failure!
            }
        }

        /// <summary>
        /// Shared teardown for Close and the public Dispose. It notifies
        /// ConnectionManager.OnEndAction with the id, disposes the stream, closes the socket, and
        /// leaves the state Unused even if a step throws.
        /// </summary>
        protected virtual void Dispose(bool fromClose)
        {
            bool socketWasNotNull = false;

            if (!fromClose)
            {
                // A public Dispose on an inactive client, or on one at or past Disconnecting in
                // the enum's order, does nothing.
                if (!active || connectionState >= ConnectionState.Disconnecting)
                {
                    return;
                }
            }

            SetConnectionState(ConnectionState.Disconnecting);

            try
            {
                ConnectionManager.OnEndAction(this.id);

                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }

                if (socket != null)
                {
                    socketWasNotNull = true;
                    try
                    {
                        // When the stream wraps this socket, disposing the stream has already
                        // closed it; errors from the second close are ignored.
                        socket.Close(closeTimeoutSeconds);
                        socket = null;
                    }
                    catch (Exception)
                    { }

                    socket = null;
                }
            }
            finally
            {
                active = false;
                // Runs even if OnEndAction or a dispose throws, so the client always ends Unused
                // and can Connect again.
                SetConnectionState(ConnectionState.Unused);
                if (socketWasNotNull)
                {
                    Logger.WriteDebug("TcpClientWrap.Dispose", "Disposed of communicatorID " + id, null, null);
                }
            }
        }
        #endregion Private methods
    }
}
