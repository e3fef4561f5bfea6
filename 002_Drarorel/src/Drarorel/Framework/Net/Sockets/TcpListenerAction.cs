/*
 * Names the step an asynchronous socket operation is performing, stored on each TcpListenerArgs.
 */
namespace Drarorel.Framework.Net.Sockets
{
	public enum TcpListenerAction : byte
	{
        None = 0,

        Connect,
        ReceiveSize,
        Receive,
        ReceiveEvents,
        Send,
        SendPong,
        SendHandler,
        ReceiveHandler
	}
}
