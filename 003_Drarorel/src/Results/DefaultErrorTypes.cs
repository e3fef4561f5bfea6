/*
 * Minimal serializable one-byte error type for results: None or Error.
 */
using System;

namespace Drarorel.Results
{
    [Serializable]
    public enum DefaultErrorTypes : byte
    {
        None,
        Error
    }
}
