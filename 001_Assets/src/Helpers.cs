using System;
using Drarorel.Diagnostics;

namespace Drarorel.ClientSDK.Core
{
    /// <summary>
    /// Small helpers the SDK shares: Dispatch calls a callback or event only when it has a target.
    /// </summary>
    public static class Helpers
    {
        public static void Dispatch(Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void Dispatch<T>(Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }

        public static void Dispatch<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }

        /// <summary>
        /// Maps a Unity log type to the framework's; plain logs become trace entries.
        /// </summary>
        public static LogMessageType ToDrarorelLogType(UnityEngine.LogType type)
        {
            switch (type)
            {
                case UnityEngine.LogType.Error:
                case UnityEngine.LogType.Assert:
                case UnityEngine.LogType.Exception:
                    return LogMessageType.Error;
                case UnityEngine.LogType.Warning:
                    return LogMessageType.Warning;
                default:
                    return LogMessageType.Trace;
            }
        }
    }
}
