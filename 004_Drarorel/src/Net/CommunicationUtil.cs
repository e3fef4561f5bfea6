using System;
using System.Collections;
using Drarorel.Collections;
using Drarorel.Runtime;

namespace Drarorel.Net
{
    /// <summary>
    /// Plain URL requests (CDN files, manifests) through the registered communication provider,
    /// outside the service framing.
    /// </summary>
    public static class CommunicationUtil
    {
        public static Message Invoke(string url, HeaderTable headers, byte[] inputBytes = null)
        {
            return InstanceProvider.Get<ICommunicationProvider>().Invoke(url, headers, inputBytes);
        }

        public static IEnumerator InvokeCR(string url, HeaderTable headers, Action<Message> callback)
        {
            return InstanceProvider.Get<ICommunicationProvider>().InvokeCR(url, headers, null, callback);
        }
    }
}
