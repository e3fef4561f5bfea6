/*
 * Log severity and category levels stored in one byte; each non-zero level is a distinct bit.
 */
namespace Drarorel.Diagnostics
{
    public enum LogType : byte
    {
        None    = 0,
        Error   = 1,
        Warning = 2,
        Report  = 4,

        Trace   = 8,
        Debug   = 16,
        Event   = 32,
    }
}
