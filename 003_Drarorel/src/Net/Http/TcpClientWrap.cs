/*
 * Wraps a blocking IPv4 TCP socket and a BinaryStream buffer as an HTTP communicator, tracking a
 * ConnectionState whose changes are queued to a handler through WorkerFactory. Callers call Init
 * to set the target Uri and handler, then Connect, which resolves the host and tries its IPv4
 * addresses. Send and Receive then move the stream's buffer over the socket, and Reset prepares
 * the stream for the next exchange. Failures in Send and Receive go through Close, which records a
 * SocketError in err, logs, tears down through Dispose(true) and may rethrow. RaiseTimeout marks
 * err as TimedOut so that later failures surface as timeout exceptions.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Drarorel.Diagnostics;
using Drarorel.Framework.Net;
using Drarorel.Net.Handlers;
using Drarorel.Net.Servers;
using Drarorel.Net.Servers.Endpoint;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Net.Http
{
    internal class TcpClientWrap : IDisposable, IHttpCommunicator
    {
        /// <summary>
        /// Passed to Socket.Close, which takes seconds, so pending data gets up to five seconds to
        /// be sent before the socket closes.
        /// </summary>
        protected const int closeTimeoutSeconds = 5;
        /// <summary>
        /// Static counter shared by all instances; each constructor takes the next value as its id,
        /// so the first instance gets 1.
        /// </summary>
        protected static int idCtr;
        long id;
        protected Uri uri;
        protected Socket socket;
        protected BinaryStream stream;
        protected bool active;
        /// <summary>
        /// Last recorded socket error. Success means healthy; Connect, Send, Receive and Reset read
        /// it to choose their path and the exception they raise.
        /// </summary>
        protected SocketError err;
        byte serverTypeID;

        protected ConnectionState connectionState;
        /// <summary>
        /// Called with the old and new state on each change; set by Init and may be null, in which
        /// case changes are not reported.
        /// </summary>
        protected GwEndpoint.ConnectionStateChangedDlg connectionStateChangedHandler;

        public TcpClientWrap()
        {
            err = SocketError.Success;
            id = InterlockedUtil.Increment(ref idCtr);
            connectionState = ConnectionState.Disconnected;
        }

        #region Properties
        public long ID { get { return id; } }
        public Uri Uri { get { return uri; } }
        public byte ServerTypeID { get { return serverTypeID; } }
        public ConnectionState ConnectionState { get { return connectionState; } }
        /// <summary>
        /// True only while a socket exists and reports connected; Socket.Connected reflects the
        /// outcome of the most recent operation, so it can stay true after the peer has gone.
        /// </summary>
        public bool Connected { get { return socket != null && socket.Connected; } }
        public SocketError Error { get { return err; } set { err = value; } }
        #endregion

        #region Dispose
        /// <summary>
        /// Passes false, so teardown happens only while the connection is active and not already
        /// disconnecting; Close passes true to force it.
        /// </summary>
        public void Dispose()
        {
            Dispose(false);
        }
        #endregion

        #region Connection
        /// <summary>
        /// Must run before Connect, which reads uri.Host and uri.Port.
        /// </summary>
        public void Init(Uri uri, byte serverTypeID, GwEndpoint.ConnectionStateChangedDlg onConnectionStateChangedHandler)
        {
            this.uri = uri;
            this.serverTypeID = serverTypeID;
            connectionStateChangedHandler = onConnectionStateChangedHandler;
        }

        /// <summary>
        /// Returns Connected on success. On failure the finally block calls Close, fills message
        /// and throws, so the return value is only seen after a successful connect.
        /// </summary>
        public ConnectionState Connect(out string message)
        {
            message = null;
            Exception ex = null;

            try
            {
                // A stream left from an earlier connection is discarded; a fresh one is created
                // only after TryConnect succeeds.
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }

                SetConnectionState(ConnectionState.Connecting);

                IPAddress[] ipAddressList = Dns.GetHostAddresses(uri.Host);
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // The socket just created is closed and replaced in the finally block, so the one
                // configured below is the one used.
                try
                {
                    if (socket != null) socket.Close(closeTimeoutSeconds);
                }
                catch (Exception)
                {
                }
                finally
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Send and receive time out after 600000 ms, which is ten minutes.
                    socket.SendTimeout = 600000;
                    socket.ReceiveTimeout = 600000;

                    try
                    {
                        socket.Blocking = true;
                        socket.NoDelay = true;
                        socket.DontFragment = true;
                        socket.SendBufferSize = 16000;
                        socket.ReceiveBufferSize = 16000;
                    }
                    catch (Exception e)
                    {
                        // Option failures are logged and rethrown; the outer catch stores the
                        // exception, and the finally block then closes and throws it.
                        Logger.WriteError(e, "TcpClientWrap.Connect", "Error setting socket options!");

                        message = "Could not establish connection to url: " + uri + Environment.NewLine +
                            "SocketError: " + err.ToString();
                        throw;
                    }
                }

                // Only IPv4 addresses are tried, matching the InterNetwork socket. The loop stops
                // at the first address where TryConnect returns, whether it returns true or false;
                // an exception moves on to the next address and keeps the latest exception in ex.
                foreach (IPAddress address in ipAddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        try
                        {
                            // active takes the result, so it is true only after a completed
                            // connect; the finally block below depends on it.
                            if (active = TryConnect(address))
                            {
                                stream = BinaryStream.GetFactory();
                            }

                            break;
                        }
                        catch (Exception e)
                        {
                            // Thread aborts, stack overflow and out-of-memory are rethrown instead
                            // of being saved as the connect failure.
                            if (e is System.Threading.ThreadAbortException ||
                                e is StackOverflowException ||
                                e is OutOfMemoryException)
                            {
                                message = "Could not establish connection to url: " + uri + Environment.NewLine +
                                    "SocketError: " + err.ToString();

                                throw;
                            }

                            ex = e;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (e is System.Threading.ThreadAbortException ||
                    e is StackOverflowException ||
                    e is OutOfMemoryException)
                {
                    message = "Could not establish connection to url: " + uri + Environment.NewLine +
                        "SocketError: " + err.ToString();

                    throw;
                }

                ex = e;
            }
            finally
            {
                // On failure, message is built from err before err is overwritten. A timeout
                // recorded by RaiseTimeout becomes a TimedOut SocketException. Otherwise err
                // becomes ConnectionRefused and the saved exception is thrown, or NotConnected if
                // none was saved, as when the host resolves to no IPv4 address.
                if (active)
                {
                    SetConnectionState(ConnectionState.Connected);
                }
                else
                {
                    // Close gets no exception here, so it does not throw; it moves err from
                    // Success to Fault and disposes the socket.
                    Close("connect");

                    message = "Could not establish connection to url: " + uri + Environment.NewLine +
                        "SocketError: " + err.ToString();

                    if (err == SocketError.TimedOut)
                    {
                        throw new SocketException((int)SocketError.TimedOut);
                    }

                    err = SocketError.ConnectionRefused;
                    if (ex != null)
                    {
                        throw ex;
                    }
                    throw new SocketException((int)SocketError.NotConnected);
                }
            }

            return connectionState;
        }

        /// <summary>
        /// Subclasses can override this. The base version connects synchronously to the address on
        /// the Uri's port and returns false only when no socket exists.
        /// </summary>
        protected virtual bool TryConnect(IPAddress address)
        {
            if (socket == null) return false;

            socket.Connect(new IPEndPoint(address, uri.Port));
            return true;
        }
        #endregion

        #region Operations
        public virtual BinaryStream GetStream()
        {
            return stream;
        }

        public virtual void Send()
        {
            if (!Connected)
            {
                Close("Send", new SocketException((int)SocketError.NotConnected), true);
                return;
            }

            if (stream == null)
            {
                Close("Send", new ArgumentNullException("Stream cannot be null during socket.Send() !"), true);
                return;
            }

            try
            {
                if (!Connected)
                {
                    Close("Send", new SocketException((int)SocketError.NotConnected), true);
                    return;
                }

                // Sends Position32 bytes from the stream buffer, starting at offset Position32
                // minus Length32.
                int sent = socket.Send(stream.GetBuffer(), stream.Position32 - stream.Length32, stream.Position32, SocketFlags.None);

                // A short send closes the connection without throwing, leaving err as Fault for
                // Reset to see.
                if (sent != stream.Position32)
                {
                    Close("Send.SentBytesCountMismatch", new SocketException(-1), false);
                }
            }
            catch (Exception e)
            {
                // If RaiseTimeout ran, err is already TimedOut and the error is reported as a
                // timeout; otherwise err becomes Fault. Close then rethrows, since throwSocketEx
                // is true.
                if (err == SocketError.TimedOut)
                {
                    e = new SocketException((int)SocketError.TimedOut);
                }
                else
                {
                    err = SocketError.Fault;
                }

                Close("Send", e, true);
            }
        }

        /// <summary>
        /// expectedSize defaults to -1 and is passed unchanged to BinaryStream.WriteFrom. The
        /// method returns the count WriteFrom reports, and a count of zero is treated as a failure.
        /// </summary>
        public virtual int Receive(int expectedSize = -1)
        {
            if (socket == null)
            {
                Close("Receive", new SocketException((int)SocketError.NotSocket), true);
                return 0;
            }
            if (!socket.Connected)
            {
                Close("Receive", new SocketException((int)SocketError.NotConnected), true);
                return 0;
            }

            if (stream == null)
            {
                Close("Receive", new ArgumentNullException("Stream cannot be null during socket.Receive() !"), true);
            }

            SocketError receiveError = SocketError.Success;
            int ret = 0;

            try
            {
                // receiveError receives the socket error code from WriteFrom, so a failure can be recorded
                // in err below.
                ret = stream.WriteFrom(socket, expectedSize, out receiveError);
            }
            catch (Exception e)
            {
                if (err == SocketError.TimedOut)
                {
                    e = new SocketException((int)SocketError.TimedOut);
                }
                else
                {
                    err = receiveError;
                }

                Close("Receive", e, true);
            }
            finally
            {
                // A zero count closes with a SocketException built from err. When the catch above
                // has already closed, the state is Disconnected, so this Close returns at once and
                // the exception from the catch keeps propagating.
                if (ret == 0)
                {
                    Exception e;
                    if (err == SocketError.TimedOut)
                    {
                        e = new SocketException((int)SocketError.TimedOut);
                    }
                    else
                    {
                        err = receiveError;
                        e = new SocketException((int)err);
                    }

                    Close("Receive.EmptyBytes", e, true);
                }
            }
            
            return ret;
        }

        /// <summary>
        /// After any recorded error the communicator is handed to ConnectionManager.OnEndAction
        /// instead of being reused; otherwise the stream is reset, or recreated if it is missing.
        /// </summary>
        public void Reset()
        {
            if (err != SocketError.Success)
            {
                ConnectionManager.OnEndAction(this);
                return;
            }

            if (stream != null)
            {
                stream.Reset();
            }
            else
            {
                Logger.WriteError("TcpClientWrap.Reset", "stream should not be null!!");
                stream = BinaryStream.GetFactory();
            }
        }
        #endregion

        #region Thread
        /// <summary>
        /// Clearing active makes the public Dispose a no-op. The socket is closed here directly,
        /// and err stays TimedOut so the next Send or Receive failure is reported as a timeout.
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
                if (socket != null) socket.Close(closeTimeoutSeconds);
                socket = null;
            }
            catch (Exception)
            {
            }
        }

        public void RaiseError(Exception ex, bool rethrow = true)
        {
            Close("RaiseError", ex, rethrow);
        }
        #endregion

        #region State
        /// <summary>
        /// Setting the same state again is ignored, so the handler sees each transition once. The
        /// handler call is queued on WorkerFactory, with the old and new states captured by the
        /// lambda.
        /// </summary>
        protected void SetConnectionState(ConnectionState stateNew)
        {
            if (connectionState == stateNew)
            {
                return;
            }

            ConnectionState csCurrent = connectionState;
            connectionState = stateNew;

            if (connectionStateChangedHandler != null)
            {
                WorkerFactory.Enqueue(new Action<ConnectionState, ConnectionState>((a, b) =>
                {
                    connectionStateChangedHandler(csCurrent, stateNew);
                }), csCurrent, stateNew);
            }
        }
        #endregion

        /// <summary>
        /// Does nothing once the state is Disconnected, so several failure paths can call it in
        /// turn. err is raised from Success to Fault so Reset sees the failure. When throwSocketEx
        /// is set and ex is given, err becomes NoRecovery and ex is rethrown after disposal.
        /// </summary>
        private void Close(string operation, Exception ex = null, bool throwSocketEx = false)
        {
            if (connectionState == ConnectionState.Disconnected)
            {
                return;
            }
            SetConnectionState(ConnectionState.Disconnecting);

            if (err == SocketError.Success)
            {
                err = SocketError.Fault;
            }

            string exInfo = ExceptionUtil.ToHeader(ex) + Environment.NewLine + "Message: " + ExceptionUtil.ToMessage(ex, false) + Environment.NewLine + "Stack: " + ExceptionUtil.ToTrace(ex, false);
            Logger.WriteDebug("TcpClientWrap.Close",
                "Closing socket connection to uri " + uri + " while performing operation '" + operation + "'." + Environment.NewLine +
                "Socker err: " + err.ToString() + Environment.NewLine + "ConnectionState: " + connectionState.ToString() + Environment.NewLine +
                " Exception: " + exInfo, null, null, LogOutputFlags.Internal);

            Dispose(true);

            if (throwSocketEx && ex != null)
            {
                err = SocketError.NoRecovery;
                throw ex;
            }
        }

        /// <summary>
        /// With fromClose false, teardown is skipped unless active is set and the state is ordered
        /// before Disconnecting. Otherwise ConnectionManager.OnEndAction is told the id and the
        /// stream and socket are released. The finally block ends in Disconnected with active
        /// cleared, even if a step throws.
        /// </summary>
        protected virtual void Dispose(bool fromClose)
        {
            bool closeStream = false;

            if (!fromClose)
            {
                if (!active || connectionState >= ConnectionState.Disconnecting)
                {
                    return;
                }
            }
            SetConnectionState(ConnectionState.Disconnecting);

            try
            {
                ConnectionManager.OnEndAction(id);

                //Close Stream
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }

                //Close socket
                if (socket != null)
                {
                    closeStream = true;

                    try
                    {
                        socket.Close(closeTimeoutSeconds);
                        socket = null;
                    }
                    catch (Exception)
                    {
                    }
                    socket = null;
                }
            }
            finally
            {
                active = false;
                SetConnectionState(ConnectionState.Disconnected);

                // The debug line is written only when a socket was actually closed.
                if(closeStream)
                {
                    Logger.WriteDebug("TcpClientWrap.Dispose", "Disposed of communicatorID " + id);
                }
            }
        }
    }
}
