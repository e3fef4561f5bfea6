using System;

namespace Drarorel.Principal
{
    /// <summary>
    /// Byte-backed and serializable, so member order fixes the stored values: Http 0, Tcp 1,
    /// Unknown 2.
    /// </summary>
    [Serializable]
    public enum ConnectionType : byte
    {
        /// <summary>
        /// Normal keep live connection
        /// </summary>
        Http = 0, 

        /// <summary>
        /// Tcp Socket connection
        /// </summary>
        Tcp,

        /// <summary>
        /// Disconnected (non-connection)
        /// </summary>
        Unknown,
    }
}
