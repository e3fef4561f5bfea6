/*
 * Bit flags combined with bitwise OR; Secured's value 3 also sets the Hidden bit.
 */
using System;

namespace Drarorel.Runtime.Services
{
    [Flags]
    public enum ServiceMethodFlags
    {
        None = 0,
        Hidden = 1,
        Secured = 3,
        Session = 4,
        Async = 8,
        Cached = 16,
        Cryped = 32,
        Obsolete = 64,
        AsProxy = 128
    }
}
