/*
 * A socket client that runs a background receive thread once connected. Each frame starts with a
 * four-byte header that TcpHelper.ParseHeader splits into a body length and an opcode. Ping frames
 * are answered at once with a pong carrying the last read event ID, Events frames go to
 * TcpManager.OnEventsReceived, and all others go to TcpManager.OnDataReceived, which wakes the
 * caller waiting for that reply. Receive, send and framing failures go through Close, which marks
 * the connection Disconnecting and lets TcpManager.OnError log and dispose it.
 */
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Framework.Net;
using Drarorel.Net.Http;
using Drarorel.Net.Sockets;
using Drarorel.Runtime.Events;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Drarorel.Framework.Net.Sockets
{
	internal class ThreadedTcpClientWrap : TcpClientWrap, ITcpCommunicator
	{
		/// <summary>
		/// Both buffers are reused for every frame and are touched only on the receive thread's
		/// path.
		/// </summary>
		private readonly byte[] headerBytes;
		private readonly byte[] pongBytes;
		
		public ThreadedTcpClientWrap() : base()
		{
			this.headerBytes = new byte[4];
			this.pongBytes = new byte[4];
		}
		
		/// <summary>
		/// Sends the Channel.Pair frame first when a session ID is already set, then stays in
		/// ReceiveLoop for the life of the connection.
		/// </summary>
		public void ReceiveLoopStart()
		{
			if (StringUtil.IsNotNullOrEmpty(ContextContainer.GameContext.SessionID))
			{
				SendPairData();
			}
			
			this.ReceiveLoop();
		}
		
		public void ReceiveLoop()
		{
			while (this.Connected)
			{
				try
				{
					int bytesReceived = 0;
					int received = 0;
					
					// Receive may return fewer bytes than asked, so reads repeat until all four
					// header bytes arrive. A zero-byte read means the peer closed the connection.
					while (bytesReceived < 4)
					{
						received = this.socket.Receive(this.headerBytes, bytesReceived, 4 - bytesReceived, SocketFlags.None);
						bytesReceived += received;
						if (received == 0)
						{
							this.err = SocketError.ConnectionReset;
							this.Close("ReceiveLoop.EmptyBytes");
							return;
						}
					}
					
					OpCodes type;
					int length = TcpHelper.ParseHeader(this.headerBytes, out type);
					// Negative lengths or bodies above 10,240,000 bytes close the connection; the
					// loop goes on only while Connected still reports true.
					if ((length < 0) || (length > 10240000))
					{
						this.Close("ReceiveLoop.MessageSize", new ArgumentOutOfRangeException("length", length, "Out of range!" + "\r\n" + "HeaderBytes:" + StringUtil.ToString(this.headerBytes)));
						continue;
					}
					
					// Ping frames carry no body, so the loop goes straight back to reading the
					// next header.
					if (type == OpCodes.Ping)
					{
						Logger.WriteTrace("ThreadedTcpClientWrap.ReceiveLoop.Ping", "Responding with pong.");
						this.SendPong();
						continue;
					}
					
					SocketError err = SocketError.Success;
					BinaryStream stream = BinaryStream.GetFactory();
					// The body is read straight from the socket into a pooled stream. A short
					// count closes the connection rather than pass a partial frame on.
					int bodyReceived = stream.WriteFrom(this.socket, length, ref err);
					if (bodyReceived != length)
					{
						Logger.WriteDebug("ThreadedTcpClientWrap.ReceiveLoop.Receive",
						                 "Received data length do not match expected value! received: " + bodyReceived + " expected: " + length);
						this.Close("ReceiveLoop.ReceivedMessageSize", new SocketException((int)SocketError.MessageSize), true);
						continue;
					}
					
					if (type == OpCodes.Events)
					{
						TcpManager.OnEventsReceived(this, stream);
					}
					else
					{
						TcpManager.OnDataReceived(this, stream);
					}
				}
				catch (SocketException ex)
				{
					this.Close("ReceiveLoop.Exception", ex);
				}
				catch (Exception ex)
				{
					this.Close("ReceiveLoop.Exception", ex);
				}
			}
		}

		/// <summary>
		/// The receive thread starts only after the base connect succeeds. It is a background
		/// thread, so it does not keep the process alive.
		/// </summary>
		protected override bool TryConnect(System.Net.IPAddress address)
		{
			if (base.TryConnect(address))
			{
				var thread = new Thread(this.ReceiveLoopStart);
				thread.Name = "tcp receive thread";
				thread.IsBackground = true;
				thread.Start();
				
				return true;
			}
			
			return false;
		}
		
		public void InvokeHandler(Stream stream)
		{
			this.Send(stream);
		}

		/// <summary>
		/// Sends the whole BinaryStream from position 0 in one call; a partial send closes the
		/// connection instead of sending the rest.
		/// </summary>
		public override void Send(Stream data)
		{
			BinaryStream stream = data as BinaryStream;
			if (!this.Connected)
			{
				throw new SocketException((int)SocketError.NotConnected);
			}
			
			if (stream == null)
			{
				throw new Exception("Stream cannot be null during socket.Send(BinaryStream stream) !");
			}
			
			stream.Seek(0, SeekOrigin.Begin);
			var test = this.socket.Send(stream.ToArray());
			if (test != stream.Length)
			{
				this.Close("SendData");
			}
		}
		
		/// <summary>
		/// Writes the low three bytes of EventConsumerBase.lastReadEventID little-endian, then 2 in
		/// the byte that holds the type in SendPairData's frame. Example: ID 70000 (0x011170) gives
		/// 0x70, 0x11, 0x01, 2; IDs above 16,777,215 lose their high bits.
		/// </summary>
		private void SendPong()
		{
			try
			{
				int eventID = EventConsumerBase.lastReadEventID;
				
				this.pongBytes[0] = (byte)(eventID >> 0);
				this.pongBytes[1] = (byte)(eventID >> 8);
				this.pongBytes[2] = (byte)(eventID >> 16);
				this.pongBytes[3] = 2;
				
				if (this.socket.Send(this.pongBytes) != 4)
				{
					this.Close("SendPong");
				}
			}
			catch (Exception ex)
			{
				this.Close("SendPong.Exception", ex);
			}
		}
		
		/// <summary>
		/// Writes three zero length bytes and type 4, then the headers and a "[]" body. It then
		/// goes back to position 0 and patches the length as total size minus the four header
		/// bytes, little-endian. Example: a 60-byte frame gets length 56, written as 56, 0, 0.
		/// </summary>
		private void SendPairData()
		{
			try
			{
				using (BinaryStream stream = BinaryStream.GetFactory())
				{
					stream.Reset();
					//write length
					stream.Write((byte)0);
					stream.Write((byte)0);
					stream.Write((byte)0);
					//write type
					stream.Write((byte)4);
					
					//write header
					HeaderTable headers = new HeaderTable()
					{
						ContentFormat = ContextContainer.CommunicatorSettings.ContentFormat,
			            Version = ContextContainer.CommunicatorSettings.ProtocolVersion,
			            SessionID = ContextContainer.GameContext.SessionID,
			            ServiceMethod = "Channel.Pair",
					};
					
					headers.WriteTo(stream, NetUtil.HEADER_DELIMITER);
					
					//write dummy json, just to set content type
					stream.Seek(0, SeekOrigin.End);
					stream.Write(StringUtil.ToBytes("[]"));
					
					//update header with length
					var headerLength = stream.Length32 - 4;
					
					stream.Position = 0;
					stream.Write((byte)(headerLength >> 0));
					stream.Write((byte)(headerLength >> 8));
					stream.Write((byte)(headerLength >> 16));
					stream.Seek(0, SeekOrigin.End);
					
					var data = stream.ToArray();
					
					if (this.socket.Send(data) != data.Length)
					{
						this.Close("SendPair");
					}
				}
			}
			catch (Exception ex)
			{
				this.Close("SendPair.Exception", ex);
			}
		}
		
		/// <summary>
		/// Returns early only when already Disconnected. A still-Success error code is replaced by
		/// Fault, so the log written by TcpManager.OnError never reports success for a closed
		/// connection.
		/// </summary>
		private void Close(string operation, Exception ex = null, bool throwSocketEx = false)
		{
			if (this.connectionState == ConnectionState.Disconnected)
			{
				return;
			}
			this.SetConnectionState(ConnectionState.Disconnecting);
			
			if (this.err == SocketError.Success)
				this.err = SocketError.Fault;
			
			TcpManager.OnError(this, operation, ex, throwSocketEx);
		}
	}
}
