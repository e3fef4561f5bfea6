using System;
using System.Runtime.CompilerServices;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Tracing;

namespace Drarorel.Diagnostics
{
    /// <summary>
    /// Static entry point of the framework's logging. Every Write* call goes through one private
    /// Write into the shared ClientLogWriter, which hands the message on to the debug output, the
    /// local log file and remote tracing. The writer reads the caller from stack frame 3, so a
    /// public method here must reach the writer through exactly one more frame (Write).
    /// </summary>
    public static class Logger
    {
        internal static ClientLogWriter _writer = new ClientLogWriter();

        /// <summary>
        /// Queues messages on the writer's worker instead of handing them on in the caller's thread.
        /// </summary>
        public static bool writeAsync;

        /// <summary>
        /// Skips capturing the caller's stack (and with it the caller type).
        /// </summary>
        public static bool discardStackTrace;

        /// <summary>
        /// Silences UnityLogAction.
        /// </summary>
        public static bool discardUnityLogAction;

        /// <summary>
        /// Start-up progress lines written straight to the console, outside the log writer.
        /// </summary>
        public static Action<string> UnityLogAction = delegate(string s)
        {
            if (!discardUnityLogAction)
            {
                Console.WriteLine(s);
            }
        };

        public static bool IsDebugEnabled
        {
            get { return _writer.IsDebugEnabled; }
        }

        public static bool IsDebugForced
        {
            get { return _writer.descriptor.DebugForced; }
        }

        public static bool IsDebugSectionEnabled(string section)
        {
            return _writer.IsDebugEnabled && _writer.descriptor.IsDebugSectionEnabled(section);
        }

        public static void UpdateTracingDescriptor(TraceDescriptor descriptor)
        {
            _writer.UpdateTracingDescriptor(descriptor);
        }

        public static void Destroy()
        {
            _writer.Destroy(false);
        }

        public static void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            WriteError(args.ExceptionObject as Exception, "AppDomain.UnhandledException",
                args.ExceptionObject == null ? null : args.ExceptionObject.ToString(), null,
                LogOutputFlags.None, null);
        }

        #region Debug / Trace / Warning / Error

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteDebug(string header, string message = null, string trace = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Debug, null, header, message, trace, handler, logOutput, customEventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteDebug(Exception ex, string header = null, string message = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Debug, ex, header, message, null, handler, logOutput, customEventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteTrace(string header, string message = null, string trace = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Trace, null, header, message, trace, handler, logOutput, customEventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteTrace(Exception ex, string header = null, string message = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Trace, ex, header, message, null, handler, logOutput, customEventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteWarning(string header, string message = null, string trace = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Warning, null, header, message, trace, handler, logOutput, customEventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteWarning(Exception ex, string header = null, string message = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Warning, ex, header, message, null, handler, logOutput, customEventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteError(string header, string message = null, string trace = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Error, null, header, message, trace, handler, logOutput, customEventData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteError(this Exception ex, string header = null, string message = null, IHandler handler = null,
            LogOutputFlags logOutput = LogOutputFlags.None, CustomLogEventData customEventData = null)
        {
            Write(LogMessageType.Error, ex, header, message, null, handler, logOutput, customEventData);
        }

        /// <summary>
        /// Logs a failed runtime completion as an error, with the service error behind it if any.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteRuntimeError<TErrorEnum>(RuntimeCompletionError<TErrorEnum> runtimeError, ServiceError serviceError)
            where TErrorEnum : IConvertible, IFormattable, IComparable
        {
            Write(LogMessageType.Error, runtimeError == null ? null : runtimeError.Exception, "RuntimeError",
                runtimeError == null ? null : runtimeError.ToLogMessage(),
                serviceError == null ? null : serviceError.ToLogMessage(), null, LogOutputFlags.None, null);
        }

        #endregion

        #region Service calls

        /// <summary>
        /// Traces the start of a service call when the descriptor asks for service calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteMethodStart(string serviceMethod, string uri, object headers, object request, int length,
            int lengthOriginal, LogOutputFlags flags)
        {
            if (!_writer.LogServiceCall)
            {
                return;
            }

            Write(LogMessageType.Trace, null, "Invoke." + serviceMethod,
                "Request to " + uri + " (" + length + " of " + lengthOriginal + " bytes)",
                (headers == null ? string.Empty : headers + Environment.NewLine) + (request == null ? string.Empty : request.ToString()),
                null, flags, null);
        }

        /// <summary>
        /// Traces the end of a service call; the response body is added only when the descriptor
        /// asks for service responses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteMethodEnd(string serviceMethod, string uri, object headers, TimeSpan duration, object request,
            object response, LogOutputFlags flags)
        {
            if (!_writer.LogServiceCall)
            {
                return;
            }

            Write(LogMessageType.Trace, null, "Invoke." + serviceMethod,
                "Response from " + uri + " DURATION: " + duration.TotalMilliseconds + " ms",
                _writer.LogServiceResponse && response != null ? response.ToString() : null, null, flags, null);
        }

        #endregion

        #region Events

        public static void WriteEvent(int version, string action, string origin, CustomLogEventData data)
        {
            if (data == null)
            {
                data = new CustomLogEventData();
            }

            _writer.Write(action, version, null, origin, data.ST1, data.ST2, data.ST3, data.Level, data.Value1,
                data.Value2, data.Value3, data.S1, data.S2, data.S3, data.Date1, data.Date2, data.Data, data.Delay);
        }

        public static void WriteEvent(int version, string action, string origin, string st1, string st2, string st3,
            byte level, long value, long value2, long value3, string s1, string s2, string s3, object data)
        {
            _writer.Write(action, version, null, origin, st1, st2, st3, level, value, value2, value3, s1, s2, s3,
                DateTime.MinValue, DateTime.MinValue, data);
        }

        public static void WriteEvent(int version, string action, string origin, DateTime date1, DateTime date2,
            string st1, string st2, string st3, byte level, long value, long value2, long value3, string s1,
            string s2, string s3, object data)
        {
            _writer.Write(action, version, null, origin, st1, st2, st3, level, value, value2, value3, s1, s2, s3,
                date1, date2, data);
        }

        #endregion

        /// <summary>
        /// The one frame between the public methods and the writer. A request handler adds its
        /// description in front of the trace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Write(LogMessageType type, Exception ex, string header, string message, string trace,
            IHandler handler, LogOutputFlags flags, CustomLogEventData customEventData)
        {
            try
            {
                if (handler != null)
                {
                    string description = handler.ToString(true);
                    trace = string.IsNullOrEmpty(trace) ? description : description + Environment.NewLine + trace;
                }

                _writer.Write(type, header, trace, message, flags, ex, customEventData);
            }
            catch (Exception)
            {
                // Logging never throws into the caller.
            }
        }
    }
}
