/*
 * Lifecycle states of a network connection, from Connecting to Disconnected, with Unknown as the
 * zero default.
 */
namespace Drarorel.Framework.Net
{
    public enum ConnectionState
    {
        Unknown = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        Disconnected = 4
    }
}
