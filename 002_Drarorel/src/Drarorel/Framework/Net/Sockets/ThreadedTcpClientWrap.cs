/*
 * Runs a TCP client that does its reads on a dedicated background thread, started after a
 * successful connect. That thread sends pairing data first if a session ID exists. It then loops
 * reading a 4-byte header, answers pings with a pong carrying the last received event ID, and
 * reads any other payload into a BinaryStream that goes to TcpManager as events or as data. Sends
 * run synchronously on the caller's thread. Failures go through Close, which marks the connection
 * as closing, records a socket error and reports to TcpManager.OnError.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Drarorel.Context.Game;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Net;
using Drarorel.Net.Http;
using Drarorel.Net.Sockets;
using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Utilities;
using Drarorel.Diagnostics;

namespace Drarorel.Framework.Net.Sockets
{
    internal partial class ThreadedTcpClientWrap : TcpClientWrap, ITcpCommunicator
    {
        /// <summary>
        /// ReceiveLoop reuses this buffer for every header, so it is not allocated per message.
        /// </summary>
        private readonly byte[] headerBytes;
        private readonly byte[] pongBytes;

        public ThreadedTcpClientWrap()
        {
            headerBytes = new byte[4];
            pongBytes = new byte[4];
        }

        public void ReceiveLoopStart()
        {
            // Pairing data is sent before the first read, and only when the game context already
            // has a session ID.
            if (StringUtil.IsNotNullOrEmpty(InstanceProvider.TryGet<IGameContext>().SessionID))
            {
                SendPairData();
            }
            ReceiveLoop();
        }

        public void ReceiveLoop()
        {
            while (Connected)
            {
                try
                {
                    int i = 0, received = 0; 
                    // Receive can return fewer than 4 bytes, so reading continues at offset i
                    // until the header is complete. A return of 0 means the peer closed the
                    // connection.
                    while (i < 4)
                    {
                        received = socket.Receive(headerBytes, i, 4 - i, SocketFlags.None);
                        i += received;
                        if (received == 0)
                        {
                            err = SocketError.ConnectionReset;
                            Close("ReceiveLoop.EmptyBytes");
                            return;
                        }
                    }
                    var opcode = default(OpCodes);
                    int len = TcpHelper.ParseHeader(headerBytes, ref opcode);
                    // Lengths outside 0 to 10240000 bytes are rejected before any payload is read.
                    if (len < 0 || len > 10240000)
                    {
                        Close("ReceiveLoop.MessageSize", new ArgumentOutOfRangeException("length", len, "Out of range!\r\nHeaderBytes:" + StringUtil.ToString(headerBytes)));
                        continue;
                    }
                    if (opcode == OpCodes.Ping)
                    {
                        // No payload is read for a ping. The reply carries the last event ID
                        // received for this server type.
                        int lastReadEventID = InstanceProvider.Get<IEventConsumer>().GetLastReceivedEventID(serverTypeID);
                        Logger.WriteDebug("ThreadedTcpClientWrap.ReceiveLoop.Ping", "Responding with pong. LREID=" + lastReadEventID);
                        SendPong(lastReadEventID);
                    }
                    else
                    {
                        var stream = BinaryStream.GetFactory();
                        int count = stream.WriteFrom(socket, len, ref err);
                        // A short read is reported as MessageSize and the stream is not
                        // dispatched.
                        if (count != len)
                        {
                            Logger.WriteDebug("ThreadedTcpClientWrap.ReceiveLoop.Receive", "Received data length do not match expected value! received: " + count + " expected: " + len);
                            Close("ReceiveLoop.ReceivedMessageSize", new SocketException((int)SocketError.MessageSize), true);
                            continue;
                        }
                        // Events and all other opcodes go to separate TcpManager handlers, and
                        // both receive the filled stream.
                        if (opcode == OpCodes.Events)
                        {
                            TcpManager.OnEventsReceived(this, stream);
                        }
                        else
                        {
                            TcpManager.OnDataReceived(this, stream);
                        }
                    }
                }
                catch (SocketException sex)
                {
                    Close("ReceiveLoop.Exception", sex);
                }
                catch (Exception ex)
                {
                    Close("ReceiveLoop.Exception", ex);
                }
            }
        }

        protected override bool TryConnect(IPAddress address)
        {
            if (base.TryConnect(address))
            {
                // Each successful connect starts its own background receive thread, which does not
                // keep the process alive.
                var thread = new Thread(ReceiveLoopStart);
                thread.Name = "tcp receive thread";
                thread.IsBackground = true;
                thread.Start();
                return true;
            }
            return false;
        }

        public override void Send(Stream stream)
        {
            Send(stream, TcpListenerAction.Send);
        }

        public void Send(Stream stream, TcpListenerAction action)
        {
            if (!Connected)
            {
                Close("Send", new SocketException((int)SocketError.NotConnected), true);
                return;
            }
            var bs = stream as BinaryStream;
            if (bs == null)
            {
                Close("Send", new ArgumentException("Stream cannot be null during socket.Send() !"), true);
                return;
            }
            int count = socket.Send(bs.GetBuffer(), bs.Position32 - bs.Length32, bs.Position32, SocketFlags.None);
            if (count != bs.Length)
            {
                Close("Send.SentBytesCountMismatch", new SocketException(-1), true);
            }
        }

        private void SendPong(int lastReadEventID)
        {
            try
            {
                // The pong holds the low three bytes of the event ID in little-endian order, then
                // the Ping opcode. For ID 0x012345 the bytes are 45 23 01 followed by the opcode,
                // and any higher bits are dropped.
                pongBytes[0] = (byte)lastReadEventID;
                pongBytes[1] = (byte)(lastReadEventID >> 8);
                pongBytes[2] = (byte)(lastReadEventID >> 16);
                pongBytes[3] = (byte)OpCodes.Ping;
                if (socket.Send(pongBytes) != 4)
                {
                    Close("SendPong");
                }
            }
            catch (Exception ex)
            {
                Close("SendPong.Exception", ex);
            }
        }

        private void Close(string operation, Exception ex = null, bool throwSocketEx = false)
        {
            // Calls made once the state is Closed do nothing, so several failure paths can each
            // call Close.
            if (connectionState == ConnectionState.Closed)
            {
                return;
            }
            SetConnectionState(ConnectionState.BeginClose);
            // An error already recorded, such as ConnectionReset from a zero-byte read, is kept.
            // Otherwise a generic Fault is reported.
            if (err == SocketError.Success)
            {
                err = SocketError.Fault;
            }
            TcpManager.OnError(this, operation, ex, throwSocketEx);
        }
    }
}
