/*
 * Contract for a disposable client connection to a server, given by a Uri and a server type byte.
 * Init takes both plus a callback for connection-state changes. Connect returns the resulting
 * ConnectionState and passes a message back through an out parameter. Data moves through
 * BinaryStream via Send, Receive and GetStream.
 */
using Drarorel.Net.Servers.Endpoint;
using System;
using System.Net.Sockets;

namespace Drarorel.Framework.Net
{
    public interface ICommunicator : IDisposable
    {
        byte ServerTypeID { get; }
        bool Connected { get; }
        SocketError Error { get; set; }
        long ID { get; }
        Uri Uri { get; }
        ConnectionState ConnectionState { get; }

        void Init(Uri uri, byte serverTypeID, GwEndpoint.ConnectionStateChangedDlg onConnectionStateChangedHandler);
        ConnectionState Connect(out string message);
        void Send();
        void Send(BinaryStream stream);
        int Receive(int expectedSize = -1);
        BinaryStream GetStream();
        void RaiseTimeout(int timeoutMilis);
        void RaiseError(Exception ex, bool rethrow = true);
        void Reset();
    }
}
