/*
 * Equatable server endpoint with a plain and a secured URI string and a type byte. GetConnection
 * returns its communicator and takes a create flag that defaults to true.
 */
using Drarorel.Framework.Net;
using System;

namespace Drarorel.Runtime.Services
{
    public interface IServer : IEquatable<IServer>
    {
        string Uri { get; }
        string SecuredUri { get; }
        byte TypeID { get; }

        ICommunicator GetConnection(bool create = true);
        ConnectionState GetConnectionState();
        void CloseConnection();
    }
}
