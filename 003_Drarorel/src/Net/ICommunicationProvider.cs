/*
 * Sends headers and optional body bytes to a URL string or an IServer, returning a Message.
 */
using Drarorel.Collections;
using Drarorel.Runtime.Services;

namespace Drarorel.Net
{
    public interface ICommunicationProvider
    {
        Message Invoke(string url, HeaderTable headers, byte[] inputBytes = null);
        Message Invoke(IServer server, HeaderTable headers, byte[] inputBytes = null);
    }
}
