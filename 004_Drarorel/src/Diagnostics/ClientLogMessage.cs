/*
 * Carries one client-side log entry together with the exception, caller type and stack captured
 * when it was written, and turns it into a ClientTraceEvent for the tracing backend.
 * ClientLogWriter.Write builds instances, and ClientLogWriter.OnAddInternal calls ToTraceEvent
 * only when tracing is enabled. The caller stack is formatted through
 * ClientLogWriter.ToStackString the first time CallerStack is read, and the text is then cached.
 * Exception text is merged into the message and trace. Optional CustomLogEventData adds numeric
 * values and prefixes to the three string slots of the event.
 */
using System;
using System.Diagnostics;
using Drarorel.Collections;
using Drarorel.Tracing;
using Drarorel.Utilities;

namespace Drarorel.Diagnostics
{
    public class ClientLogMessage : LogMessage
    {
        protected DateTime createTime;
        protected string action;
        protected int version;
        protected int delay;
        protected StackTrace callerStack;
        /// <summary>
        /// Cached text of callerStack, filled on the first successful read of CallerStack.
        /// </summary>
        private string callerStackString;
        protected Type callerType;
        protected Exception e;
        private string origin;

        /// <summary>
        /// Optional extra values from the caller; when null the event gets zeros in the value slots
        /// and no prefixes.
        /// </summary>
        private CustomLogEventData customData;

        public ClientLogMessage()
        {
        }

        public ClientLogMessage(LogMessageType type, string header, string trace, string message, Exception e,
            StackTrace callerStack, Type callerType, LogOutputFlags flags = LogOutputFlags.None,
            CustomLogEventData customData = null) : base(string.Empty, type, 0, null, header, trace, message, flags)
        {
            // Taken in UTC at construction, so with asynchronous writing the event time is when
            // Write ran, not when the worker handled the message.
            createTime = DateTime.UtcNow;
            this.e = e;
            this.callerStack = callerStack;
            this.callerType = callerType;
            // Every message built by this constructor reports action "ec" and version 0 in its
            // trace event.
            action = "ec";
            version = 0;
            this.customData = customData;
        }

        public string CallerNS
        {
            get { return callerType == null ? null : callerType.Namespace; }
        }

        public string CallerName
        {
            get { return callerType == null ? null : callerType.Name; }
        }

        public string CallerStack
        {
            get
            {
                // Formats only while the cache is empty; if formatting throws, the cache stays
                // empty and the next read tries again. The top three frames of the captured trace
                // are skipped.
                if (callerStack != null && callerStackString.IsNullOrEmpty())
                {
                    try
                    {
                        callerStackString = ClientLogWriter.ToStackString(callerStack, 3);
                    }
                    catch (Exception)
                    {
                    }
                }

                return callerStackString;
            }
        }

        public string Action
        {
            get { return action; }
        }

        public CustomLogEventData CustomData
        {
            get { return customData; }
        }

        public int Version
        {
            get { return version; }
        }

        public long Delay
        {
            get { return delay; }
        }

        public Exception Ex
        {
            get { return e; }
        }

        public virtual ClientTraceEvent ToTraceEvent()
        {
            // This local CustomData is not the customData field or property. It holds the "m"/"t"
            // table and stays null when both message and trace are empty.
            CustomTable CustomData = null;
            string trace = this.trace;
            string message = this.message;
            // Exception details go below any existing trace and message, separated by a new line.
            if (e != null)
            {
                trace = trace == null
                    ? ExceptionUtil.ToTrace(e, false)
                    : trace + Environment.NewLine + ExceptionUtil.ToTrace(e, false);
                message = message == null
                    ? ExceptionUtil.ToMessage(e, false)
                    : message + Environment.NewLine + ExceptionUtil.ToMessage(e, false);
            }

            string st1 = key.NullIfEmpty();
            st1 = st1 == null ? ExceptionUtil.ToHeader(e) : st1 + Environment.NewLine + ExceptionUtil.ToHeader(e);
            // Reading CallerStack here triggers its lazy formatting. It is non-empty only when
            // Write kept the stack, which happens for the stack-trace flag, Error or Warning.
            if (CallerStack.IsNotNullOrEmpty())
            {
                trace = trace + Environment.NewLine + "CLIENT_STACK:" + Environment.NewLine + CallerStack;
            }

            // The combined trace, client stack included, is trimmed with a limit of 1500 before it
            // is stored.
            trace = trace.Trim(1500);
            if (message.IsNotNullOrEmpty())
            {
                CustomData = new CustomTable
                {
                    {"m", message}
                };
                if (trace.IsNotNullOrEmpty())
                {
                    CustomData.Add("t", trace);
                }
            }
            else if (trace.IsNotNullOrEmpty())
            {
                CustomData = new CustomTable {{"t", trace}};
            }

            string st2 = null;
            // st3 is never empty: with no caller type it is ":". So an S3 prefix always joins with
            // " | ". For example, S3 "net" with namespace Game.UI and type Menu gives "net |
            // Game.UI:Menu".
            string st3 = CallerNS + ":" + CallerName;
            if (customData != null)
            {
                // Custom prefixes go in front of the existing text; for example, S1 "login" with
                // st1 "Timeout" gives "login | Timeout".
                if (customData.S1.IsNotNullOrEmpty())
                {
                    st1 = st1.IsNullOrEmpty() ? customData.S1 : customData.S1 + " | " + st1;
                }

                if (customData.S2.IsNotNullOrEmpty())
                {
                    st2 = st2.IsNullOrEmpty() ? customData.S2 : customData.S2 + " | " + st2;
                }

                if (customData.S3.IsNotNullOrEmpty())
                {
                    st3 = st3.IsNullOrEmpty() ? customData.S3 : customData.S3 + " | " + st3;
                }
            }

            // Slots follow the order of the CustomList in ClientLogWriter's trace Write overload.
            // The header fills the client-action slot, "system" and the lowercase message type
            // fill the first two st slots, and level is 0. Value1 to Value3 fill the values, st1
            // to st3 land in the s slots, and origin defaults to "clientLogger".
            return new ClientTraceEvent(createTime, action, version,
                new CustomList
                {
                    header,
                    "system",
                    type.ToString().ToLower(),
                    null,
                    0,
                    customData == null ? 0 : customData.Value1,
                    customData == null ? 0 : customData.Value2,
                    customData == null ? 0 : customData.Value3,
                    st1.NullIfEmpty(),
                    st2.NullIfEmpty(),
                    st3.NullIfEmpty(),
                    DateTime.MinValue,
                    DateTime.MinValue,
                    CustomData,
                    origin.IsNullOrEmpty() ? "clientLogger" : origin
                }, 0);
        }
    }
}
