/*
 * Routes client log messages to three outputs: a tracing backend, a local log file and the debug
 * console, each switched on by the current TraceDescriptorEx. The first Write overload filters
 * messages, captures the caller type and stack, and wraps everything in a ClientLogMessage. The
 * second overload builds a TraceEventLogMessage directly. AddInternal then either runs
 * OnAddInternal at once or queues the message on one static worker, depending on
 * Logger.writeAsync. OnAddInternal is static and reads Logger._writer, so delivery uses the
 * distributors and descriptor of whichever writer Logger holds. OnApplicationStart loads a saved
 * descriptor, prunes old .log files and then starts the distributors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Diagnostics.Descriptors;
using Drarorel.Diagnostics.LogDistributor;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Threading;
using Drarorel.Tracing;
using Drarorel.Utilities;

namespace Drarorel.Diagnostics
{
    public sealed class ClientLogWriter : ILogWriter, IApplicationAwareContext
    {
        internal static Action<ClientLogMessage> OnWriteMessage;
        /// <summary>
        /// One worker shared by all instances; each queued message ends up in OnAddInternal.
        /// </summary>
        private static Worker<ClientLogMessage> workerAddInternal;

        private DebugOutputLogDistributor debug;
        private LocalStorageLogDistributor localStorage;
        private TracingLogDistributor tracing;
        internal TraceDescriptorEx descriptor;

        /// <summary>
        /// Created once per type, with the name "clientLogWriter" and OnAddInternal as its handler.
        /// </summary>
        static ClientLogWriter()
        {
            workerAddInternal = WorkerFactory.Create<ClientLogMessage>("clientLogWriter", OnAddInternal, 1, false,
                true, -1);
        }

        internal ClientLogWriter()
        {
            // A default descriptor, used until UpdateTracingDescriptor replaces it.
            descriptor = new TraceDescriptorEx();
            debug = new DebugOutputLogDistributor();
            localStorage = new LocalStorageLogDistributor();
            tracing = new TracingLogDistributor();
        }

        public bool IsDebugEnabled
        {
            get { return DebugEnabled; }
        }

        public string Name
        {
            get { return "LogWriter"; }
        }

        public bool TimerEnabled
        {
            get { return true; }
        }

        public int TimerIntervalMilis
        {
            get { return 100; }
        }

        internal string LocalStorageLogFile
        {
            get { return localStorage == null ? null : localStorage.LogFile; }
        }

        internal List<string> LocalStorageLogFiles
        {
            get { return localStorage == null ? null : localStorage.HistoricLogFiles; }
        }

        public bool DebugEnabled
        {
            get { return descriptor.DebugEnabled; }
        }

        public bool LogServiceCall
        {
            get { return descriptor.LogServiceCall; }
        }

        public bool LogServiceResponse
        {
            get { return descriptor.LogServiceResponse; }
        }

        #region Override Methods

        /// <summary>
        /// Delegates to the current descriptor object; UpdateTracingDescriptor later swaps in a new
        /// TraceDescriptorEx instance.
        /// </summary>
        public void ForceDebug(bool force)
        {
            descriptor.ForceDebug(force);
        }

        #endregion

        #region ILogWriter Members

        public void Write(LogMessageType type, string header, string trace, string message, LogOutputFlags flags,
            Exception e, CustomLogEventData customData = null)
        {
            // Returns without logging only when every ExcludeAnyBackend bit is set in flags; a
            // partial match does not count.
            if ((flags & LogOutputFlags.ExcludeAnyBackend) == LogOutputFlags.ExcludeAnyBackend)
            {
                return;
            }

            // DebugStackTrace in the descriptor forces stack capture for every message type.
            if (descriptor.DebugStackTrace)
            {
                flags = flags | LogOutputFlags.AddStackTraceToLog;
            }

            bool grabCallerStack = false;
            StackTrace callerStack = null;
            Type callerType = null;
            // With Logger.discardStackTrace set, all stack work is skipped and callerType stays
            // null, so the message has no caller and no stack.
            if (!Logger.discardStackTrace)
            {
                // The stack is kept on the message only for this flag, Error or Warning, but the
                // caller type is looked up for every type.
                if ((flags & LogOutputFlags.AddStackTraceToLog) == LogOutputFlags.AddStackTraceToLog ||
                    type == LogMessageType.Error || type == LogMessageType.Warning)
                {
                    grabCallerStack = true;
                }

                try
                {
                    // Passing true asks for file and line information, which ToStackString prints
                    // when it is present.
                    callerStack = new StackTrace(true);
                    // Frame 3, counting this method as frame 0, is taken as the caller. On a
                    // shallower stack GetFrame returns null and no caller type is set.
                    StackFrame sFrame = callerStack.GetFrame(3);
                    if (sFrame != null)
                    {
                        try
                        {
                            callerType = sFrame.GetMethod().ReflectedType;
                            // Debug messages whose caller lives in the framework or multiplayer
                            // client assemblies are dropped unless DebugSDK is set.
                            if (type == LogMessageType.Debug && !descriptor.DebugSDK)
                            {
                                if (callerType.AssemblyQualifiedName.Contains("Drarorel.Framework.Client") ||
                                    callerType.AssemblyQualifiedName.Contains("Drarorel.Multiplayer.Client"))
                                {
                                    return;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // If reflecting the caller fails, the type falls back to the runtime
                            // type of the method object. Any Debug message is then dropped unless
                            // DebugSDK is set, because its assembly could not be checked.
                            callerType = sFrame.GetMethod().GetType();
                            if (type == LogMessageType.Debug && !descriptor.DebugSDK)
                            {
                                return;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // The full stack is passed only when grabCallerStack is set; callerType is passed
            // either way.
            AddInternal(new ClientLogMessage(type, header, trace, message, e, grabCallerStack ? callerStack : null,
                callerType, flags, customData));
        }

        /// <summary>
        /// Builds a ready trace-event message and skips the filtering and stack capture of the
        /// other overload. It still goes through AddInternal, and through IsAllowedTrace when
        /// tracing is on.
        /// </summary>
        public void Write(string action, int version, string clientAction, string origin, string st1, string st2,
            string st3, byte level, long value, long value2, long value3, string s1, string s2, string s3,
            DateTime date1, DateTime date2, object data, int delay = 0)
        {
            // This slot order is the layout ClientLogMessage.ToTraceEvent also fills.
            AddInternal(new TraceEventLogMessage(DateTime.UtcNow, action, version,
                new CustomList
                {
                    clientAction,
                    st1,
                    st2,
                    st3,
                    level,
                    value,
                    value2,
                    value3,
                    s1,
                    s2,
                    s3,
                    date1,
                    date2,
                    data,
                    origin
                }, delay));
        }

        #endregion

        #region IContext Members

        public void Destroy(bool abortThread)
        {
        }

        public void OnTimer()
        {
        }

        #endregion

        #region IApplicationAwareContext Members

        /// <summary>
        /// The stored descriptor is applied through Logger before the FileEnabled check. The
        /// finally block starts the distributors even when file logging is off or the cleanup
        /// fails.
        /// </summary>
        public void OnApplicationStart()
        {
            string dataPath = null;
            try
            {
                try
                {
                    // Reads the descriptor that UpdateTracingDescriptor saved under section
                    // "Comm", key "traceDescriptor"; a failure is only logged as a warning.
                    var td =
                        ContextContainer.LocalSettings.GetValue<TraceDescriptorEx>("Comm", "traceDescriptor", null);
                    if (td != null)
                    {
                        Logger.UpdateTracingDescriptor(td);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteWarning(ex, "ClientLogWriter.OnApplicationStart",
                        "Error loading trace descriptor from local storage!");
                }

                // When file logging is disabled, no cleanup runs, but the finally block still
                // starts the distributors.
                if (Logger._writer.descriptor != null && !Logger._writer.descriptor.FileEnabled)
                {
                    return;
                }

                try
                {
                    // Cut-off moment: a log file whose name encodes a time earlier than now minus
                    // FileRemoveOlder is deleted.
                    DateTime latestDate = DateTime.UtcNow.Add(-descriptor.FileRemoveOlder);
                    dataPath = FileUtil.GetDataDirectory(true);
                    if (dataPath.IsNullOrEmpty())
                    {
                        return;
                    }

                    // Only files with the .log extension are examined; other files in the data
                    // directory are left alone.
                    foreach (string fn in Directory.GetFiles(dataPath))
                    {
                        if (Path.GetExtension(fn).IsEquals(".log", true))
                        {
                            try
                            {
                                // The file name without extension must match yyyyMMdd_HH-mm-ss
                                // exactly; a name that fails to parse is deleted in the catch
                                // below.
                                var lg = DateTime.ParseExact(Path.GetFileNameWithoutExtension(fn),
                                    "yyyyMMdd_HH-mm-ss", DateTimeFormatInfo.InvariantInfo);
                                if (lg < latestDate)
                                {
                                    try
                                    {
                                        File.Delete(fn);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteWarning(ex, "ClientLogWriter.OnApplicationStart",
                                            "Error deleting local log file " + fn);
                                    }
                                }
                                else
                                {
                                    // Files newer than the cut-off are registered with local
                                    // storage, which LocalStorageLogFiles then exposes.
                                    localStorage.AddLogFileHistory(fn);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteWarning(ex, "ClientLogWriter.OnApplicationStart",
                                    "Error evaluating log file " + fn + ". Deleting...");
                                try
                                {
                                    File.Delete(fn);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteWarning(ex, "ClientLogWriter.OnApplicationStart",
                        "Error performing log files cleanup in data path: " + (dataPath.IsNullOrEmpty()
                            ? "NULL"
                            : dataPath));
                }
            }
            finally
            {
                // Runs whatever happens above, including the early returns.
                LogDistributorBase.OnApplicationStart();
            }
        }

        public void OnApplicationStop()
        {
        }

        public void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
        {
            // Passed on to the distributors through LogDistributorBase's static handler.
            LogDistributorBase.OnApplicationStatusChanged(oldStatus, newStatus);
        }

        public void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            // Passed on to the distributors through LogDistributorBase's static handler.
            LogDistributorBase.OnConnectionStatusChanged(oldStatus, newStatus);
        }

        #endregion

        /// <summary>
        /// Saves a non-null descriptor so the next OnApplicationStart can reload it, then wraps it
        /// in a fresh TraceDescriptorEx. Null restores defaults and leaves the saved copy alone.
        /// The parameter hides the field, so only this.descriptor refers to the writer's own.
        /// </summary>
        internal void UpdateTracingDescriptor(TraceDescriptor descriptor)
        {
            if (descriptor != null)
            {
                ContextContainer.LocalSettings.Add("Comm", "traceDescriptor", descriptor);
            }

            this.descriptor = descriptor == null ? new TraceDescriptorEx() : new TraceDescriptorEx(descriptor);
        }

        private void AddInternal(ClientLogMessage msg)
        {
            // With asynchronous writing, the worker handles the message later; otherwise all
            // distribution runs on the caller's thread.
            if (Logger.writeAsync)
            {
                workerAddInternal.Enqueue(msg);
            }
            else
            {
                OnAddInternal(msg);
            }
        }

        /// <summary>
        /// The trace event is built only when tracing is on, and then filtered; the file and
        /// console outputs get the message itself. Any exception is swallowed here, so distribution
        /// errors never reach the worker or the caller.
        /// </summary>
        private static void OnAddInternal(ClientLogMessage msg)
        {
            try
            {
                if (Logger._writer.descriptor.TracingEnabled)
                {
                    ClientTraceEvent te = msg.ToTraceEvent();
                    if (Logger._writer.IsAllowedTrace(msg, te))
                    {
                        Logger._writer.tracing.Enqueue(te);
                    }
                }

                if (Logger._writer.descriptor.FileEnabled)
                {
                    Logger._writer.localStorage.Enqueue(msg);
                }

                // Console output also honours the ExcludeConsole flag, which the file output does
                // not check.
                if (Logger._writer.descriptor.ConsoleEnabled &&
                    !msg.flags.Contains(LogOutputFlags.ExcludeConsole))
                {
                    Logger._writer.debug.Enqueue(msg);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks the global enable, the Debug level, the ExcludeTracing flag and an empty action
        /// before applying the descriptor's own rule.
        /// </summary>
        private bool IsAllowedTrace(ClientLogMessage msg, ClientTraceEvent evt)
        {
            if (!descriptor.Enabled)
            {
                return false;
            }

            if (msg.Type == LogMessageType.Debug && !descriptor.DebugEnabled)
            {
                return false;
            }

            if ((msg.flags & LogOutputFlags.ExcludeTracing) == LogOutputFlags.ExcludeTracing)
            {
                return false;
            }

            if (evt == null || evt.Action_Value.IsNullOrEmpty())
            {
                return false;
            }

            return descriptor.IsAllowedTrace(msg, evt);
        }

        /// <summary>
        /// Builds a stack listing with one "   at Type.Method[GenericArgs](ParamType name) (in
        /// file:line)" entry per frame, starting at index skipFramesCount. Frames without a method
        /// are skipped, and any failure returns an empty string.
        /// </summary>
        public static string ToStackString(StackTrace st, int skipFramesCount, string prependTraceMessage = null)
        {
            try
            {
                using (TextBuilder sb = InstanceProvider.Get<TextBuilder>())
                {
                    if (prependTraceMessage.IsNotNullOrEmpty())
                    {
                        // Optional text, followed by a blank line, goes before the frames.
                        sb.Append(prependTraceMessage).AppendLine().AppendLine();
                    }

                    for (int iStackFrameIndex = 0; iStackFrameIndex < st.FrameCount; iStackFrameIndex++)
                    {
                        if (iStackFrameIndex < skipFramesCount)
                        {
                            continue;
                        }

                        StackFrame sf = st.GetFrame(iStackFrameIndex);
                        var method = sf.GetMethod();
                        if (method == null)
                        {
                            continue;
                        }

                        // No newline goes before the frame at skipFramesCount, so the listing does
                        // not start with a blank line.
                        if (iStackFrameIndex > skipFramesCount)
                        {
                            sb.Append(Environment.NewLine);
                        }

                        sb.Append("   at ");

                        Type type = method.DeclaringType;
                        if (type != null)
                        {
                            sb.Append(FormatTypeName(type));
                            sb.Append(".");
                        }

                        sb.Append(method.Name);

                        // Only generic methods get their type arguments, by short name, for
                        // example Get[String,Int32].
                        if ((method is MethodInfo) && method.IsGenericMethod)
                        {
                            Type[] gArgs = method.GetGenericArguments();
                            sb.Append("[");
                            for (int j = 0; j < gArgs.Length; j++)
                            {
                                if (j > 0)
                                {
                                    sb.Append(",");
                                }

                                sb.Append(gArgs[j].Name);
                            }

                            sb.Append("]");
                        }

                        sb.Append("(");
                        ParameterInfo[] pi = method.GetParameters();
                        for (int j = 0; j < pi.Length; j++)
                        {
                            if (j > 0)
                            {
                                sb.Append(", ");
                            }

                            Type paramType = pi[j].ParameterType;
                            // Placeholder for a parameter whose type is null.
                            string name = "<UnknownType>";
                            if (paramType != null)
                            {
                                name = FormatTypeName(paramType);
                            }

                            sb.Append(name + " " + pi[j].Name);
                        }

                        sb.Append(")");

                        // File and line are added only when an IL offset is known and a file name
                        // is available; a SecurityException while reading them drops just that
                        // part.
                        if (sf.GetILOffset() != -1)
                        {
                            try
                            {
                                string fileName = sf.GetFileName();
                                if (fileName != null)
                                {
                                    sb.Append(" (in ").Append(fileName).Append(":").Append(sf.GetFileLineNumber()).
                                        Append(")");
                                }
                            }
                            catch (SecurityException)
                            {
                            }
                        }
                    }

                    return sb.ToString();
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Turns a Type into readable text. The by-ref '&amp;' is stripped from the full name,
        /// nested enum names are joined with '.', and generic types get angle brackets. For
        /// example, Dictionary&lt;string,int&gt; becomes
        /// System.Collections.Generic.Dictionary&lt;System.String, System.Int32&gt;.
        /// </summary>
        private static string FormatTypeName(Type type, string genericParameterReplacement = null)
        {
            string tname = type.FullName;
            if (tname != null)
            {
                if (tname.EndsWith("&"))
                {
                    tname = tname.Substring(0, tname.Length - 1);
                }
            }

            if (type.IsEnum)
            {
                // Uses FullName rather than tname and turns the nested-type '+' into '.'; for
                // example, Outer+Kind becomes Outer.Kind.
                return type.FullName.Replace('+', '.');
            }

            if (type.IsGenericType)
            {
                tname = type.GetGenericTypeDefinition().FullName;
                if (tname != null)
                {
                    int iBacktick;
                    // The part before the backtick is the plain name; the arity suffix after it is
                    // dropped.
                    if ((iBacktick = tname.IndexOf('`')) != -1)
                    {
                        using (TextBuilder sb = InstanceProvider.Get<TextBuilder>())
                        {
                            sb.Append(tname.Substring(0, iBacktick));
                            sb.Append('<');
                            foreach (Type arg in type.GetGenericArguments())
                            {
                                sb.Append(FormatTypeName(arg, genericParameterReplacement));
                                sb.Append(',').Append(' ');
                            }

                            // Removes the trailing ", " left by the loop. A generic type has at
                            // least one argument, so only separator text is cut.
                            sb.Length -= 2;
                            sb.Append('>');
                            return sb.ToString();
                        }
                    }
                }
            }

            string tnameFormated;
            if (type.IsGenericParameter)
            {
                // Generic parameters print as their own name, such as T, unless a replacement is
                // given; the recursion passes the same replacement down.
                tnameFormated = genericParameterReplacement == null ? type.Name : genericParameterReplacement;
            }
            else
            {
                // By-ref types use the short Name instead of the trimmed full name.
                tnameFormated = type.IsByRef ? type.Name : tname;
            }

            return tnameFormated;
        }
    }
}
