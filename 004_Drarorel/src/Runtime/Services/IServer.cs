/*
 * A server endpoint with an ID, plain and secured URIs and a type byte; it returns its
 * communicator, reports and closes its connection, and is told of state changes per communicator
 * ID.
 */
using Drarorel.Framework.Net;
using Drarorel.Net;
using System;

namespace Drarorel.Runtime.Services {
    public interface IServer {
        int     ID { get;  }
        string  Uri { get; }
        string  SecuredUri { get; }
        byte    TypeID { get; }

        ICommunicator GetConnection(bool create = true);

        ConnectionState GetConnectionState();
        
        void CloseConnection();

        void OnConnectionStateChanged(Int64 communicatorID, ConnectionState oldState, ConnectionState newState);
    }
}
