/*
 * Contract for a log sink. It writes typed messages with a header, trace, flags and exception, and
 * it writes wide structured event records. It also reports whether debug output is enabled and can
 * be destroyed, optionally aborting its thread.
 */
using System;

namespace Drarorel.Diagnostics
{
    /// <summary>
    /// None is 0 and each other member is a single bit, so the flags can be combined.
    /// </summary>
    [Flags]
    public enum LogOutputFlags
    {
        None,
        DoNotLog = 1 << 0,
        Internal = 1 << 1,
        IncudeStackTrace = 1 << 2
    }

    public interface ILogWriter
    {
        bool IsDebugEnabled { get; }

        void Write(LogType type, string header, string trace, string message, LogOutputFlags flags, Exception ex);

        void Write(string action, int version, string clientAction, string origin, string st1, string st2, string st3
            , byte level, long value, long value2, long value3, string s1, string s2, string s3, DateTime date1, DateTime date2
            , object data);

        void Destroy(bool abortThread);
    }
}
