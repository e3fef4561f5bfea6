/*
 * Connection settings exposing the status, protocol version, content format and transport type,
 * plus the current and event servers. Update switches to a ServerDescriptor and can optionally
 * connect; ResetConnections takes ResetFlags.
 */
using Drarorel.Principal;
using Drarorel.Runtime.Services;

namespace Drarorel.Net
{
    public interface ICommunicatorSettings
    {
        ConnectionStatus ConnectionStatus { get; }
        int ProtocolVersion { get; }
        ContentFormat ContentFormat { get; }
        ConnectionType ConnectionType { get; }

        IServer CurrentServer { get; }
        IServer EventServer { get; }

        void ResetConnections(ResetFlags flags);
        void Update(ServerDescriptor server, bool sessionChanged, bool establishConnection = false);
    }
}
