/*
 * Connection status values, keeping ConnectionLost separate from Offline and OfflineForced.
 */
namespace Drarorel.Net
{
    public enum ConnectionStatus
    {
        Unknown,
        Online,
        ConnectionLost,
        Offline,
        OfflineForced
    }
}
