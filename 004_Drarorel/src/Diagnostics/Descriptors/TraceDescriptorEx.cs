using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Tracing;

namespace Drarorel.Diagnostics.Descriptors
{
    /// <summary>
    /// The trace descriptor as the log writer uses it: the rules split into lookup sets and the
    /// profile read with the diagnostics section as fallback. A set stays null until a rule fills
    /// it, and IsAllowedTrace takes null as "no filter".
    /// </summary>
    internal class TraceDescriptorEx : TraceDescriptor
    {
        internal HashSet<string> excludedActions;
        internal HashSet<string> detailedNamespaces;
        internal HashSet<string> excludedNamespaces;
        private bool debugForced;

        public TraceDescriptorEx() : base("default", true, false, null, new CustomTable())
        {
        }

        public TraceDescriptorEx(TraceDescriptor traceDescriptor) : base(traceDescriptor)
        {
            if (traceDescriptor.Rules != null)
            {
                for (int i = 0; i < traceDescriptor.Rules.Count; ++i)
                {
                    TraceRule rule = traceDescriptor.Rules[i];
                    switch (rule.Mode)
                    {
                        case TraceRuleMode.Action:
                            // Include rules on actions are accepted but change nothing.
                            if (rule.Action == TraceRuleAction.Exclude)
                            {
                                (excludedActions ?? (excludedActions = new HashSet<string>())).Add(rule.Value);
                            }

                            break;
                        case TraceRuleMode.Namespace:
                            if (rule.Action == TraceRuleAction.Exclude)
                            {
                                (excludedNamespaces ?? (excludedNamespaces = new HashSet<string>())).Add(rule.Value);
                            }
                            else
                            {
                                (detailedNamespaces ?? (detailedNamespaces = new HashSet<string>())).Add(rule.Value);
                            }

                            break;
                    }
                }
            }

            // A descriptor without a profile gets an empty table, so every profile getter falls
            // back to the DiagnosticsSection default.
            profile = traceDescriptor.Profile ?? new CustomTable();
        }

        public override bool DebugEnabled
        {
            get { return debugForced || debugEnabled; }
            set { debugEnabled = value; }
        }

        public bool DebugForced
        {
            get { return debugForced; }
        }

        public bool DebugSDK
        {
            get { return profile.GetBoolean("diagnostics.debugSDK", DiagnosticsSection.Instance.DebugSDK); }
        }

        public bool DebugStackTrace
        {
            get { return profile.GetBoolean("diagnostics.debugStackTrace", DiagnosticsSection.Instance.DebugStackTrace); }
        }

        public bool LogServiceCall
        {
            get { return profile.GetBoolean("diagnostics.logServiceCall", DiagnosticsSection.Instance.LogServiceCall); }
        }

        public bool LogServiceResponse
        {
            get { return profile.GetBoolean("diagnostics.logServiceResponse", DiagnosticsSection.Instance.LogServiceResponse); }
        }

        public bool TracingEnabled
        {
            get { return enabled; }
        }

        public bool ConsoleEnabled
        {
            get { return profile.GetBoolean("diagnostics.console.enabled", DiagnosticsSection.Instance.ConsoleEnabled); }
        }

        public bool FileEnabled
        {
            get { return profile.GetBoolean("diagnostics.file.enabled", DiagnosticsSection.Instance.FileEnabled); }
        }

        public TimeSpan FileRemoveOlder
        {
            get { return profile.GetTimeSpan("diagnostics.file.removeOlder", DiagnosticsSection.Instance.FileRemoveOlder); }
        }

        public void ForceDebug(bool force)
        {
            debugForced = force;
        }

        /// <summary>
        /// A named debug section (e.g. "scheduler") is on when the profile switches it on.
        /// </summary>
        public bool IsDebugSectionEnabled(string section)
        {
            return profile.GetBoolean("diagnostics.debug." + section, false);
        }

        /// <summary>
        /// Action excludes apply to every type. For Trace and Debug messages the namespace include
        /// rules win: once any exist, only those namespaces pass and the exclude rules are not
        /// consulted. Errors, warnings and other types skip the namespace filters.
        /// </summary>
        public bool IsAllowedTrace(ClientLogMessage msg, ClientTraceEvent evt)
        {
            if (excludedActions != null && excludedActions.Contains(evt.Action_Value))
            {
                return false;
            }

            if (msg.Type != LogMessageType.Trace && msg.Type != LogMessageType.Debug)
            {
                return true;
            }

            if (detailedNamespaces != null)
            {
                return detailedNamespaces.Contains(msg.CallerNS);
            }

            if (excludedNamespaces != null)
            {
                return !excludedNamespaces.Contains(msg.CallerNS);
            }

            return true;
        }
    }
}
