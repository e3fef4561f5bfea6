/*
 * Bit flags describing a service method, combined with the | operator.
 */
using System;

namespace Drarorel.Runtime.Services {

    [Flags]
    public enum ServiceMethodFlags {
        None,
        Hidden          = 0x01,
        /// <summary>
        /// 0x03 includes Hidden's bit, so for a Secured method (flags &amp; Hidden) != 0 is also
        /// true.
        /// </summary>
        Secured         = 0x03,
        Session         = 0x04,
        Async           = 0x08,
        Cached          = 0x10,
        Cryped          = 0x20,
        Obsolete        = 0x40,
        AsProxy         = 0x80
    }
}
