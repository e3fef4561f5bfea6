/*
 * Runs a TCP client connection on async socket callbacks. TryConnect starts a connect and then
 * posts the first receive into a 4-byte header buffer; after that, the static OnCompleted sends
 * every completion to OnReceive, OnSend or OnConnected. Each incoming message is a header, parsed
 * into a length and an op code, followed by that many body bytes. A latency ping is answered at
 * once with a pong, and other bodies are handed to TcpManager before the same args are re-armed
 * for the next header. Sends post a BinaryStream and block on the args, and failures go through
 * Close, which reports them to TcpManager.OnError.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using Drarorel.Net;
using Drarorel.Net.Http;
using Drarorel.Net.Sockets;
using Drarorel.Utilities;


using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;

using Drarorel.Serialization;

using Drarorel.Runtime;

using Drarorel.Framework.Core.Runtime.Events;

namespace Drarorel.Framework.Net.Sockets
{
	public class AsyncTcpClientWrap : Drarorel.Net.Http.TcpClientWrap, ITcpCommunicator
	{
		/// <summary>
		/// Receive buffer reused for every message header. Each ReceiveSize setup is given it, so
		/// ParseHeader and the latency read see whatever the last header receive filled in.
		/// </summary>
		protected readonly byte[] headerBytes;
		/// <summary>
		/// Reused outgoing pong buffer: three bytes of event ID followed by the Pong op code byte.
		/// </summary>
		protected readonly byte[] pongBytes;

		public AsyncTcpClientWrap()
		{
			headerBytes = new byte[4];
			pongBytes = new byte[4];
		}

	    /// <summary>
	    /// The wrapper comes from UserToken, so args must be set up with it before they are posted.
	    /// An exception from any handler becomes a Close tagged with the operation name plus
	    /// ".Exception". If the token is not a wrapper, context is null and the exception is
	    /// dropped.
	    /// </summary>
	    public static void OnCompleted(object sender, SocketAsyncEventArgs e)
		{
			var context = e.UserToken as AsyncTcpClientWrap;

			try
			{
		        switch (e.LastOperation)
		        {
		            case SocketAsyncOperation.Receive:
		                context.OnReceive(sender, e as TcpListenerArgs);
		                break;
		            case SocketAsyncOperation.Send:
		                context.OnSend(sender, e as TcpListenerArgs);
		                break;
		            case SocketAsyncOperation.Connect:
		                context.OnConnected(sender, e as TcpListenerArgs);
		                break;
		        }
			}
	        catch (Exception ex)
	        {
				if (context != null)
				{
	            	context.Close(e as TcpListenerArgs, e.LastOperation.ToString() + ".Exception", ex, false);
				}
			}
		}

		private void OnReceive(object sender, TcpListenerArgs e)
		{
			// A timed-out error already stored on the connection is reported, without throwing,
			// before this receive's own result is checked.
			if (err == SocketError.TimedOut)
			{
				TcpManager.OnError(this, "Timeout", null, true);
			}

			// Any of these ends the connection: a socket no longer connected, a failed receive, or
			// zero bytes read, which on a stream socket means the peer closed.
			if (!Connected)
			{
				Close(e, "OnReceive.SocketAlreadyClosed", null, false);
			}
			else if (e.SocketError != SocketError.Success)
			{
				Close(e, "OnReceive", null, false);
			}
			else if (e.BytesTransferred <= 0)
			{
				Close(e, "OnReceive.EmptyBytes", null, false);
			}
			else
			{
				switch (e.Action)
				{
					case TcpListenerAction.ReceiveSize:
                        // Evaluate gives the header bytes still missing, so a header split across
                        // reads is re-armed for the rest instead of being parsed early.
                        var remaining = e.Evaluate();

						if (remaining > 0)
						{
							e.SetSettings(TcpListenerAction.ReceiveSize);

							Logger.WriteDebug("AsyncTcpClientWrap.OnReceive.Incomplete", "HeaderReceived: '" + e.Send + "' BytesReceived: '" + e.BytesTransferred + "'");
						}
						else
						{
	                        OpCodes opCode = default(OpCodes);

                            // The header yields the body length and op code. Lengths below zero or
                            // above 10,240,000 close the connection before any stream is sized
                            // from them.
                            var length = TcpHelper.ParseHeader(this.headerBytes, out opCode);

							if (length < 0 || length > 10240000)
	                        {
	                            Close(e, "Receive.MessageSize", new ArgumentOutOfRangeException("length", length, "Out of range!\r\nHeaderBytes:" + this.headerBytes.ToString(EncodingMode.Hex, 0, -1)), false);

	                            return;
	                        }

	                        if (opCode == OpCodes.LatencyPing)
	                        {
	                            // The first three header bytes are read as a little-endian
	                            // latency. For example, bytes 0x10, 0x27, 0x00 give 10000.
	                            Context.ContextContainer.CommunicatorSettings.Latency = this.headerBytes[0] | (this.headerBytes[1] << 8) | (this.headerBytes[2] << 16);

	                            var lastReadEventID = InstanceProvider.Get<IEventConsumer>().GetLastReceivedEventID(this.serverTypeID);

	                            Logger.WriteDebug("AsyncTcpClientWrap.OnReceive.Ping", "Responding with pong. LREID: " + lastReadEventID);

	                            this.SendPong(lastReadEventID);
	                        }
	                        else
	                        {
								// Otherwise a stream of exactly the announced length is prepared,
								// and the op code picks which TcpManager handler OnReceive_Data
								// will give it to.
								var stream = BinaryStream.GetFactory();

								stream.SetLength(length);

								TcpListenerAction nextAction;

		                        switch (opCode)
		                        {
		                            case OpCodes.Events:
		                                nextAction = TcpListenerAction.ReceiveEvents;
		                                break;
		                            case OpCodes.Handler:
		                                nextAction = TcpListenerAction.ReceiveHandler;
		                                break;
									default:
		                                nextAction = TcpListenerAction.Receive;
		                                break;
		                        }

		                        e.SetSettings(this, nextAction, stream, length);
							}
						}

						// A false ReceiveAsync means the read finished synchronously and no
						// Completed event will follow, so OnReceive is called directly. If the
						// socket is already disconnected, that call lands in the
						// SocketAlreadyClosed branch and closes.
						if (!this.Connected || !this.socket.ReceiveAsync(e))
						{
							this.OnReceive(null, e);
						}

						break;

					case TcpListenerAction.Receive:
					case TcpListenerAction.ReceiveEvents:
					case TcpListenerAction.ReceiveHandler:
						OnReceive_Data(e);

						if (!this.Connected || !this.socket.ReceiveAsync(e))
						{
							this.OnReceive(null, e);
						}
						break;

					default:
						throw new ArgumentException(string.Format("Invalid action in receive '{0}'!", e.Action));
				}
			}
		}

		/// <summary>
		/// Only the low 24 bits of the ID are sent, little-endian: 0x012345 becomes 0x45, 0x23,
		/// 0x01, followed by the Pong op code.
		/// </summary>
		private void SendPong(int lastReadEventID)
		{
			TcpListenerArgs e = null;

			try
			{
				this.pongBytes[0] = (byte)lastReadEventID;
				this.pongBytes[1] = (byte)(lastReadEventID >> 8);
				this.pongBytes[2] = (byte)(lastReadEventID >> 16);
				this.pongBytes[3] = (byte)OpCodes.Pong;

				e = InstanceProvider.Get<TcpListenerArgs>();

				e.SetSettings(this, TcpListenerAction.SendPong, this.pongBytes, false);

				if (!this.Connected || !this.socket.SendAsync(e))
				{
					// No Completed event follows: confirm first, or OnSend would wait for it forever.
					e.WaitAndConfirm(0);
					this.OnSend(null, e);
				}
				else
				{
					e.WaitAndConfirm(0);
				}
			}
			catch (Exception ex)
			{
				this.Close(e, "SendPong.Exception", ex, false);
			}
		}

		/// <summary>
		/// While Evaluate reports body bytes still missing, the args are re-armed for the rest.
		/// Once the body is complete, the stream goes to TcpManager by action and the args are
		/// switched back to a header receive before the caller posts the next read.
		/// </summary>
		private void OnReceive_Data(TcpListenerArgs e)
		{
			var offset = e.Evaluate();

			if (offset > 0)
			{
				e.SetSettings(e.Action);
			}
			else
			{
				var stream = e.GetStream(true);

				// A length mismatch is only logged, with the header and data in hex; the stream is
				// still delivered.
				if (stream.Length32 != e.Length)
				{
					Drarorel.Diagnostics.Logger.WriteWarning("TcpListenerContext.RequestReceived",
						"Required length '" + e.Length + "' is not equals with received '" + stream.Length32 + "'!" +
						"\r\nHeaderBytes: '" + headerBytes.ToString(EncodingMode.Hex, 0, -1) + "'" +
						"\r\nData: '" + stream.ToString(EncodingMode.Hex) + "'");
        		}

				switch (e.Action)
				{
					case TcpListenerAction.Receive:
						TcpManager.OnDataReceived(this, stream);
						break;

					case TcpListenerAction.ReceiveEvents:
						TcpManager.OnEventsReceived(this, stream, null);
						break;

					case TcpListenerAction.ReceiveHandler:
						TcpManager.OnDataHandlerReceived(this, stream);
						break;
				}

				e.SetSettings(this, TcpListenerAction.ReceiveSize, headerBytes, false);

				e.SignalAndWaitForConfirm(false);
			}
		}

		/// <summary>
		/// On success, each known send action signals the waiting sender and disposes the args. A
		/// socket error or an unexpected action closes the connection instead.
		/// </summary>
		private void OnSend(object sender, TcpListenerArgs e)
		{
			try
			{
				if (e.SocketError != SocketError.Success)
				{
					Close(e, "Send", null, false);
				}
				else
				{
					switch (e.Action)
					{
						case TcpListenerAction.Send:
						case TcpListenerAction.SendHandler:
							e.SignalAndWaitForConfirm(true);
							e.Dispose();
							break;

						case TcpListenerAction.SendPong:
							e.SignalAndWaitForConfirm(true);
							e.Dispose();
							break;

						default:
							throw new ArgumentException(string.Format("Invalid action in receive '{0}'!", e.Action));
					}
				}
			}
			catch (Exception ex)
			{
				Close(e, "Send.Exception", ex, false);
			}
		}

		/// <summary>
		/// Signals in finally so the WaitAndConfirm in TryConnect is released whether the connect
		/// succeeded or not. A failed connect also closes the connection here.
		/// </summary>
		protected virtual void OnConnected(object sender, TcpListenerArgs e)
		{
			try
			{
				if (e.SocketError == SocketError.Success)
				{
				}
				else
				{
					Close(e, "OnConnected.SocketError", null, false);
				}
			}
			finally
			{
				e.SignalAndWaitForConfirm(true);
			}
		}

		/// <summary>
		/// The inherited stream, Send() and Receive paths all throw NotSupportedException; traffic
		/// goes only through the async args.
		/// </summary>
		public override Stream GetStream()
		{
			throw new NotSupportedException("Usage of internal stream is not supported!");
		}

		/// <summary>
		/// Returns true only if the connect did not fail synchronously, a socket is still present,
		/// and the first header receive was posted asynchronously. A synchronous result from that
		/// first ReceiveAsync is treated as a failure and closes the connection. An asynchronous
		/// connect is waited for up to TimeoutConnect.
		/// </summary>
		protected override bool TryConnect(IPAddress address)
		{
			Logger.WriteDebug("AsyncTcpClientWrap.TryConnect", "Trying to connect to uri " + this.uri);

			var e = InstanceProvider.Get<TcpListenerArgs>();

			e.SetSettings(this, TcpListenerAction.Connect, new byte[] {}, false);

			e.RemoteEndPoint = new IPEndPoint(address, this.uri.Port);

			// A false result means the connect finished synchronously and no Completed event
			// will follow, so its outcome is read here.
			if (!socket.ConnectAsync(e))
			{
				if (e.SocketError != SocketError.Success)
				{
					Close(e, "Connect", null, false);

					return false;
				}
			}
			else
			{
				e.WaitAndConfirm(CommunicationSection.Instance.TimeoutConnect);
			}

			if (this.socket == null)
			{
				return false;
			}

			e = InstanceProvider.Get<TcpListenerArgs>();

			e.SetSettings(this, TcpListenerAction.ReceiveSize, headerBytes, false);

			if (!this.socket.ReceiveAsync(e))
			{
				Close(e, "Connect.ReceiveAsync", null, false);

				return false;
			}

			return true;
		}

		public override void Send()
		{
			throw new NotSupportedException("Send using internal stream is not supported!");
		}

		/// <summary>
		/// Throws before any args are taken when not connected, or when the stream is null or not a
		/// BinaryStream. The stream is rewound so it is sent from its start.
		/// </summary>
		public void Send(Stream stream, TcpListenerAction action)
		{
			if (!this.Connected)
			{
				throw new SocketException((int)SocketError.NotConnected);
			}

			if (stream == null)
			{
				throw new Exception("Stream cannot be null during socket.Send(BinaryStream stream) !");
			}

			var bstream = stream as BinaryStream;

			if (bstream == null)
			{
				throw new Exception("Stream cannot be null during socket.Send(BinaryStream stream) !");
			}

            bstream.SeekToBegin();

            var e = InstanceProvider.Get<TcpListenerArgs>();

            e.SetSettings(this, TcpListenerAction.Send, bstream, bstream.Length32);

            if (!this.Connected)
            {
                Close(e, "Send", null, true);
            }
            else if (this.socket.SendAsync(e))
            {
                e.WaitAndConfirm(0);
            }
            else
            {
                // Completed at once: no Completed event follows, so the send is finished here.
                e.WaitAndConfirm(0);
                this.OnSend(null, e);
            }
		}

		public override void Send(Stream stream)
		{
			this.Send(stream, TcpListenerAction.Send);
		}

		public override int Receive(long expectedSize = -1)
		{
			throw new NotSupportedException("Explicit call to Receive not supported for TCP communication!");
		}

		/// <summary>
		/// Same pattern as Send, tagged SendHandler. Here the connected check happens after the
		/// args are taken, and exceptions become a Close instead of being rethrown.
		/// </summary>
		public void InvokeHandler(Stream stream)
		{
			TcpListenerArgs e = null;

			var bstream = stream as BinaryStream;

            if (bstream == null)
            {
                throw new Exception("Stream cannot be null during socket.Send(BinaryStream stream) !");
            }

			try
			{
                e = InstanceProvider.Get<TcpListenerArgs>();

                e.SetSettings(this, TcpListenerAction.SendHandler, bstream, bstream.Length32);

                if (!Connected)
                {
                    Close(e, "InvokeHandler", null, true);
                }
                else if (socket.SendAsync(e))
                {
                    e.WaitAndConfirm(0);
                }
                else
                {
                    // Completed at once: no Completed event follows, so the send is finished here.
                    e.WaitAndConfirm(0);
                    OnSend(null, e);
                }
			}
			catch (Exception ex)
			{
				Close(e, "SendPong.Exception", ex, false);
			}
		}

		/// <summary>
		/// Returns at once if the state is already Offline, and otherwise marks it Closed. The
		/// stored error keeps its earlier value unless the args carry one, and is forced to Fault
		/// if still Success, so OnError never sees a Success error. The args are disposed here, so
		/// callers must not use them afterwards.
		/// </summary>
		protected void Close(TcpListenerArgs args, string operation, Exception ex = null, bool throwSocketEx = false)
		{
			if (connectionState == ConnectionState.Offline)
			{
				return;
			}

			SetConnectionState(ConnectionState.Closed);

			err = args.SocketError == SocketError.Success ? err : args.SocketError;

			if (err == SocketError.Success)
			{
				err = SocketError.Fault;
			}

			args.Dispose();

			TcpManager.OnError(this, operation, ex, throwSocketEx);
		}
	}
}
