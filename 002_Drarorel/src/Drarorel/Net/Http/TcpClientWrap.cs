/*
 * Opens a plain TCP connection to the Uri's host and moves request and reply bytes between the
 * socket and a BinaryStream buffer. Init stores the target and the state handler. Connect tries
 * every resolved address and records diagnostic entries in a ConnectionFallbackData. Send writes
 * the buffered request, Receive reads reply bytes into the same buffer, and Reset clears the
 * buffer between exchanges. When Send or Receive fails, Close tears the connection down through
 * Dispose(true), leaves the state Unused and throws an exception tagged with the operation name.
 * RaiseTimeout can set err to TimedOut, so later failures report a timeout.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Utilities;
using System.Threading;
using Drarorel.Framework.Net;
using Drarorel.Collections;
using Drarorel.Communication;

namespace Drarorel.Net.Http
{
    public partial class TcpClientWrap : IHttpCommunicator
    {
        /// <summary>
        /// Seconds given to Socket.Close to send queued data before the socket shuts.
        /// </summary>
        protected const int closeTimeoutSeconds = 5;

        /// <summary>
        /// Shared by all instances; the constructor draws each id from it.
        /// </summary>
        protected static int idCtr = 0;

        private long id = 0L;

        protected Uri uri;
        protected Socket socket;
        /// <summary>
        /// Holds the outgoing request and then the received reply; Send and Receive both work on
        /// its buffer directly.
        /// </summary>
        protected BinaryStream stream;
        protected bool active;
        /// <summary>
        /// Connect does not reset this, so a TimedOut left by RaiseTimeout still decides which
        /// exception a later failed Connect throws.
        /// </summary>
        protected SocketError err = SocketError.Success;

        protected byte serverTypeID;
        protected ConnectionState connectionState;
        protected Framework.Net.Communicator.ConnectionStateChangedDlg connectionStateChangedHandler;

        public TcpClientWrap()
        {
            // The increment is atomic, so ids stay distinct across threads; the first instance
            // gets 1.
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
            // Reflects the socket's last operation; Send checks it before writing.
            get { return (socket != null) && socket.Connected; }
        }

        public SocketError Error
        {
            get { return err; }
            set { err = value; }
        }

        #region Public methods

        public void Dispose()
        {
            // Passing false means Dispose(bool) acts only while the connection is active and not
            // past Disconnecting.
            Dispose(false);
        }

        public void Init(Uri uri, byte serverTypeID, Framework.Net.Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler)
        {
            this.uri = uri;
            this.serverTypeID = serverTypeID;
            connectionStateChangedHandler = onConnectionStateChangedHandler;
        }

        /// <summary>
        /// Establish Connection to server but don't write/read anything yet..,
        /// </summary>
        public ConnectionState Connect(out string message, out ConnectionFallbackData fallbackData)
        {
            #region Init

            message = null;
            // A new instance is created on every call. Because an out parameter writes straight to
            // the caller's variable, entries added before a throw remain visible to a caller that
            // catches.
            fallbackData = new ConnectionFallbackData();
            active = false;

            Exception exLast = null;
            // The last address an attempt was started for; it is recorded under "51" when the
            // connect fails.
            IPAddress addressLast = null;

            System.Net.IPAddress[] addresses = null;

            #endregion Init

            try
            {
                #region Clean up socket

                // if still exists clean up socket
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }
                SetConnectionState(ConnectionState.Connecting);
                // Records host and port under "40" before resolving, so the target is logged even
                // if DNS fails.
                fallbackData.Add("40", uri.Host + ":" + uri.Port);
                addresses = Dns.GetHostAddresses(uri.Host);
                // An empty result becomes a HostNotFound SocketException, with "01" set to 0 to
                // mark which check fired.
                if (CollectionUtil.IsNullOrEmpty(addresses))
                {
                    fallbackData.Add("01", 0);
                    throw new SocketException((int)SocketError.HostNotFound);
                }

                var addressList = new Collection<IPAddress>(addresses);

                string ips = string.Empty;
                // Walks from the last index down to 0, so with three entries the one at index 2 is
                // logged first.
                for (int i = addressList.Count - 1; i > -1; i--)
                {
                    ips += addressList[i].ToString() + ";";
                }
                fallbackData.Add("50", ips);

                if (CollectionUtil.IsNullOrEmpty(addresses))
                {
                    fallbackData.Add("01", 1);
                    throw new SocketException((int)SocketError.HostNotFound);
                }

                #endregion Clean up socket

                // Every resolved address is tried, whatever its family; the first successful
                // connect ends the loop.
                foreach (var address in addressList)
                {
                    try
                    {
                        if (socket != null)
                        {
                            // Closes the socket from the previous attempt or connection before a
                            // new one is made; close errors are ignored.
                            socket.Close(closeTimeoutSeconds);
                        }
                    }
                    catch (Exception)
                    { }
                    finally
                    {
                        // A socket is made for each address with that address's family, so IPv4
                        // and IPv6 addresses each get a matching socket.
                        socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        // Timeouts are in milliseconds, so 60000 gives each blocking send or
                        // receive one minute.
                        socket.SendTimeout = 60000;
                        socket.ReceiveTimeout = 60000;
                        try
                        {
                            socket.Blocking = true;
                            socket.NoDelay = true;
                            socket.SendBufferSize = 16384;
                            socket.ReceiveBufferSize = 16384;
                        }
                        catch (Exception socketOptionSetEx)
                        {
                            // Records "02" as 2, then the rethrow leaves the loop. The outer catch
                            // keeps it as exLast, and the finally block closes and throws it.
                            fallbackData.Add("02", 2);
                            Logger.WriteError(socketOptionSetEx, "TcpClientWrap.Connect", "Error setting socket options!", null, 0);
                            message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;
                            throw;
                        }
                    }

                    try
                    {
                        addressLast = address;

                        #region Try to Connect

                        // The socket was just created, so TryConnect either returns true or
                        // throws; a failed address lands in the catch below and the loop moves on.
                        if (active = TryConnect(address))
                        {
                            // A fresh buffer from BinaryStream.GetFactory serves the new
                            // connection; any earlier buffer was disposed above.
                            stream = BinaryStream.GetFactory();
                            break;
                        }
                        #endregion Try to Connect
                    }
                    catch (Exception exAddress)
                    {
                        // These three exception types are rethrown at once; any other error for
                        // this address is kept and the next address is tried.
                        if (exAddress is ThreadAbortException || exAddress is StackOverflowException || exAddress is OutOfMemoryException)
                        {
                            message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;
                            throw;
                        }
                        exLast = exAddress;
                    }
                }
            }
            catch (Exception ex)
            {
                // Other failures here come from DNS, the empty-result check or socket setup, and
                // are kept for the finally block.
                if ((ex is ThreadAbortException) || (ex is StackOverflowException) || (ex is OutOfMemoryException))
                {
                    message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;
                    throw;
                }
                exLast = ex;
            }
            finally
            {
                // The finally block settles the outcome; an exception thrown in it replaces any
                // exception still propagating.
                if (active)
                {
                    SetConnectionState(ConnectionState.Connected);
                }
                else
                {
                    // Records the last address tried, or "none" when the failure came before any
                    // attempt.
                    fallbackData.Add("51", (addressLast == null) ? "none" : addressLast.ToString());
                    message = "Could not establish connection to url: " + uri + Environment.NewLine + "SocketError: " + err;
                    // Close turns an err of Success into Fault before the check below, so the
                    // TimedOut branch is taken only when err already held TimedOut.
                    Close("connect", null, false);

                    // hack for case when called from Terminal TestConnection which wrongly checks ex.SocketErrorCode for SocketException.
                    if (err == SocketError.TimedOut)
                    {
                        // A fresh SocketException lets callers read TimedOut from SocketErrorCode;
                        // exLast is discarded.
                        throw new SocketException((int)SocketError.TimedOut);
                    }
                    else
                    {
                        if (exLast != null)
                        {
                            throw exLast; //keep exception from last try to connect...
                        }
                        else
                        {
                            throw new SocketException((int)SocketError.NotConnected);
                        }
                    }
                }
            }
            // Reached only on success, where the state is Connected.
            return connectionState;
        }

        /// <summary>
        /// Makes a blocking connect to the address on the Uri's port; any failure throws back into
        /// Connect's per-address catch.
        /// </summary>
        protected virtual bool TryConnect(IPAddress address)
        {
            if (socket == null)
            {
                return false;
            }

            socket.Connect(new IPEndPoint(address, uri.Port));

            return true;
        }

        public virtual System.IO.Stream GetStream()
        {
            return stream;
        }

        /// <summary>
        /// Sends the buffered request in one socket.Send call; any failure closes the connection
        /// and throws through Close.
        /// </summary>
        public virtual void Send()
        {
            // If the client is already Unused, Close returns without throwing and this method
            // simply returns.
            if (!Connected)
            {
                Close("Send", new SocketException((int)SocketError.NotConnected), true);
                return;
            }

            if (stream == null)
            {
                Close("Send", new ArgumentException("Stream cannot be null during socket.Send() !"), true);
                return;
            }

            try
            {
                // Sends Position32 bytes starting at offset Position32 - Length32. For a 300-byte
                // request with Position32 and Length32 both 300, that is offset 0 and 300 bytes.
                var byteLength = socket.Send(stream.GetBuffer(), stream.Position32 - stream.Length32, stream.Position32, SocketFlags.None);
                // A send that moves fewer bytes than requested counts as a failure and closes the
                // connection.
                if (byteLength != stream.Position32)
                {
                    Close("Send.SentBytesCountMismatch", new SocketException(-1), true);
                }
            }
            catch (Exception ex)
            {
                // When RaiseTimeout has already set err, the caught error is swapped for a
                // TimedOut SocketException, so callers see the timeout.
                if (err == SocketError.TimedOut)
                {
                    ex = new SocketException((int)SocketError.TimedOut);   // <- for better termination behaviour...
                }
                else
                {
                    err = SocketError.Fault; // <- just some socket error
                }
                Close("Send", ex, true);
            }
        }

        /// <summary>
        /// The HTTP wrapper sends only its own request buffer, through Send().
        /// </summary>
        public virtual void Send(System.IO.Stream stream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A positive expectedSize reads that many bytes at the stream position; the default -1
        /// reads once whatever has arrived and appends it.
        /// </summary>
        public virtual int Receive(long expectedSize = -1)
        {
            #region Sanity checks

            // Each failed check closes the connection and throws through Close; the returns run
            // only when the client was already Unused.
            if (socket == null)
            {
                Close("Receive", new ArgumentException("Socket is null for Receive()!"), true);
                return 0;
            }

            if (!socket.Connected)
            {
                Close("Receive", new SocketException((int)SocketError.NotConnected), true);
                return 0;
            }

            if (stream == null)
            {
                Close("Receive", new ArgumentException("Stream cannot be null during socket.Receive() !"), true);
            }

            #endregion Sanity checks

            // Filled in by the socket call, so a failed read can record the socket's own error in
            // err.
            SocketError errCurrent = SocketError.Success; ;
            int byteLength = 0;

            try
            {
                if (expectedSize < 0)
                {
                    // -1: one receive of what has arrived, appended after the data already read;
                    // the read position stays where the reply parser left it.
                    stream.EnsureCapacity(stream.Length32 + socket.ReceiveBufferSize);
                    // Example: with Length32 at 1000 and a 16384-byte receive buffer, capacity
                    // grows to at least 17384 and up to 16384 bytes land starting at index 1000.
                    byteLength = socket.Receive(stream.GetBuffer(), stream.Length32, socket.ReceiveBufferSize, SocketFlags.None, out errCurrent);
                    // Only the length grows; the position the parser reads from is left untouched.
                    if (byteLength > 0) stream.Length32 += byteLength;
                }
                else
                {
                    // Hands the sized read to BinaryStream.WriteFrom, passing errCurrent by
                    // reference for it to fill.
                    byteLength = stream.WriteFrom(socket, (int)expectedSize, ref errCurrent);
                }
            }
            catch (Exception ex)
            {
                // A timeout set by RaiseTimeout takes precedence; otherwise err takes the error
                // the socket reported.
                if (err == SocketError.TimedOut)
                {
                    ex = new SocketException((int)SocketError.TimedOut);
                }
                else
                {
                    err = errCurrent;
                }
                Close("Receive", ex, true);
            }
            finally
            {
                // Zero bytes means the peer closed the connection or the read failed, and both end
                // in Close. If the catch above has already closed, the state is Unused and this
                // second Close returns quietly, so the first exception keeps propagating.
                if (byteLength == 0)
                {
                    Exception exSocket;
                    if (err == SocketError.TimedOut)
                    {
                        exSocket = new SocketException((int)SocketError.TimedOut);
                    }
                    else
                    {
                        err = errCurrent;
                        exSocket = new SocketException((int)err);
                    }

                    Close("Receive.EmptyBytes", exSocket, true);
                }
            }
            return byteLength;
        }

        /// <summary>
        /// Reuses the buffer between exchanges; a new one is made only when the buffer is missing
        /// and no error is recorded.
        /// </summary>
        public void Reset()
        {
            if (stream != null)
            {
                stream.Reset();
                return;
            }

            // A missing buffer after an error is expected, because Close disposed it.
            if (err != SocketError.Success)
            {
                Logger.WriteDebug("TcpClientWrap.Reset", "Reset not necessary when socket error: " + err);
                return;
            }

            Logger.WriteWarning("TcpClientWrap.Reset", "stream should not be null!!");
            stream = BinaryStream.GetFactory();
        }

        /// <summary>
        /// Tears down directly instead of through Close or Dispose, so ConnectionManager is not
        /// notified and the state stays Disconnecting. The TimedOut err makes any later Send or
        /// Receive failure surface as a timeout.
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
        /// When rethrow is true and ex is not null, Close throws an exception built from ex after
        /// the teardown.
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
                // Handler is invoked asynchronously and may observe transitions out of order
                // relative to later ones.
                // Delegate BeginInvoke is not available on .NET Core; the thread pool runs it instead.
                var handler = connectionStateChangedHandler;
                ThreadPool.QueueUserWorkItem(_ => handler(id, stateOld, stateNew));
            }
        }

        /// <summary>
        /// Fully Closes access to server to free all system resources
        /// </summary>
        private void Close(string operation, Exception ex = null, bool throwSocketEx = false)
        {
            // Runs before the Unused check, so even a Close that returns early leaves err no
            // longer reading Success.
            if (err == SocketError.Success)
            {
                err = SocketError.Fault;
            }

            // Nothing is left to close, and nothing is thrown even if asked.
            if (connectionState == ConnectionState.Unused)
            {
                return;
            }

            SetConnectionState(ConnectionState.Disconnecting);

            string exHead = ExceptionUtil.ToHeader(ex) + Environment.NewLine +
                                          "Message: " + ExceptionUtil.ToMessage(ex, false) + Environment.NewLine +
                                          "Stack: " + ExceptionUtil.ToTrace(ex, false);

            Logger.WriteTrace("TcpClientWrap.Close", "Closing socket connection to uri " + uri + " while performing operation '" + operation + "'." + Environment.NewLine +
                      "Socker err: " + err + Environment.NewLine +
                      "ConnectionState: " + connectionState + Environment.NewLine +
                      " Exception: " + exHead, null, null, LogOutputFlags.Trace);

            // Passing fromClose as true bypasses the active guard, so the teardown always runs.
            Dispose(true);

            if (throwSocketEx && (ex != null))
            {
                // The thrown exception comes from ExceptionUtil.Create, given ex and an item that
                // stores the operation name under TcpClientOperation.
                throw ExceptionUtil.Create(ex, new Item("TcpClientOperation", operation));
            }
        }

        /// <summary>
        /// Common teardown: it passes the id to ConnectionManager.OnEndAction, disposes the stream
        /// and closes the socket. In finally it clears active and sets Unused, so the client can
        /// connect again.
        /// </summary>
        public virtual void Dispose(bool fromClose)
        {
            bool socketWasNotNull = false;

            if (!fromClose)
            {
                // The comparison is strict, so a public Dispose still runs while the state is
                // exactly Disconnecting, but never for an inactive client.
                if (!active || connectionState > ConnectionState.Disconnecting)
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
                        // Errors from the close are ignored, and the field is cleared either way.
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
