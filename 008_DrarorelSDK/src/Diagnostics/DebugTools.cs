/*
 * Formats client log messages into text and sends them to the Unity console at a level chosen from
 * the message type. Both public writers first wrap the message in LogData. LogData flattens trace
 * events, exception details, custom data and caller stacks into header, message and trace strings,
 * and picks a color category by matching the caller against filterNameSpaces in order.
 * ConsoleWriteColoredMessage wraps these parts in Unity rich-text color tags, or joins them raw
 * with separators when debug output is forced. ConsoleWriteMessage puts them on one line. Both end
 * in WriteLog, which appends the end symbol and selects error, warning or plain logging.
 */
using System;
using System.Collections.Generic;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.SDK.Diagnostics
{
    /// <summary>
    /// Contains static logging utilities
    /// </summary>
    public static class DebugTools
    {
        /// <summary>
        /// Color prefix string temp filter to make log messages colored again after .NET logging. 
        /// A non-breaking space is used as separator.
        /// </summary>
        public const string DebugToolsLogStartSymbol = "\u00A0";

        /// <summary>
        /// Color postfix string temp filter to make log messages colored again after .NET logging. 
        /// Two non-breaking spaces are used as separator.
        /// </summary>
        public const string DebugToolsLogEndSymbol = "\u00A0\u00A0"; 

        /// <summary>
        /// Placed between header, message and trace, and used only in the forced-debug output of
        /// ConsoleWriteColoredMessage.
        /// </summary>
        public static readonly string DebugToolsSeparator = Environment.NewLine + "--" + Environment.NewLine;

        /// <summary>
        /// Writes the message.
        /// </summary>
        /// <param name="msg">msg.</param>
        public static void ConsoleWriteColoredMessage(ClientLogMessage msg)
        {
            LogData data = new LogData(msg);
            string output = string.Empty;

            // Forced debug skips colors and time and keeps the raw parts, prefixed by the start
            // symbol; this is the only path that adds that symbol.
            if (Logger.IsDebugForced)
            {
                output = DebugToolsLogStartSymbol + data.header + DebugToolsSeparator + data.message + DebugToolsSeparator + data.trace;
            }
            else
            {
                // A caller that matched no filter row keeps the enum default Other, and
                // categoryToColor has an entry for each of the five Categories values, so this
                // lookup finds a color.
                string headerColor = categoryToColor[data.category].header;
                string messageColor = categoryToColor[data.category].message;

                // A null message is treated as empty, so Split yields one empty row.
                string[] rows = (data.message ?? string.Empty).Split('\n');

                string normal = string.Empty;
                string desc = string.Empty;

     
                // The first two rows form the colored headline and the rest form the description;
                // for "A\nB\nC\nD", normal is "A" plus a newline plus "B", and desc is "C" and
                // "D", each followed by a newline.
                for (int i = 0; i < rows.Length; i++)
                {
                    if (i > 1)
                    {
                        desc += rows[i] + Environment.NewLine;
                    } else if (i == 0)
                    {
                        normal += rows[i] + Environment.NewLine;
                    }
                    else
                    {
                        normal += rows[i];
                    }
                }
                // Newlines in the header become spaces so time, header and the first rows stay on
                // one line; the color tags are Unity rich-text markup.
                output = "[" + FormatTime(data.time) + "] <color=" + headerColor + ">" + data.header.Replace('\n', ' ').Replace('\r', ' ') + "</color>: <color=" + messageColor + ">" + normal + "</color>" + Environment.NewLine
                    + "<color=" + messageColor + ">" + desc + "</color>" + Environment.NewLine
                    + data.trace; 
            }

            WriteLog(msg.Type, output);
        }

        /// <summary>
        /// Writes the message.
        /// </summary>
        /// <param name="msg">msg.</param>
        public static void ConsoleWriteMessage(ClientLogMessage msg)
        {
            LogData data = new LogData(msg);
            // Takes the time from msg.Time directly, while the colored path uses LogData.time,
            // which for trace events is their create time; line breaks in the message become
            // spaces.
            string output = "[" + FormatTime(msg.Time) + "] " + data.header + ": " + (data.message ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ');
            // The trace goes on its own line, and only when there is trace text.
            if (StringUtil.IsNotNullOrEmpty(data.trace))
                output += Environment.NewLine + data.trace;
            WriteLog(msg.Type, output);
        }

        /// <summary>
        /// Routes by flag test, so a type with both the Error and Warning bits set is logged as an
        /// error.
        /// </summary>
        private static void WriteLog(LogMessageType logType, string output)
        {
            // Every line from either output path ends with the two-character end symbol.
            output = output + DebugToolsLogEndSymbol;

            if ((logType & LogMessageType.Error) > 0)
            {
                UnityEngine.Debug.LogError(output);
            }
            else if ((logType & LogMessageType.Warning) > 0)
            {
                UnityEngine.Debug.LogWarning(output);
            }
            else
            {
                UnityEngine.Debug.Log(output);
            }
        }

        private static string FormatTime(DateTime time)
        {
            DateTime localTime = time.ToLocalTime();
            // Parts are not zero-padded, so 09:05:03.007 local time prints as 9:5:3.7.
            return string.Concat(new object[] { localTime.Hour, ":", localTime.Minute, ":", localTime.Second, ".", localTime.Millisecond });
        }

        /// <summary>
        /// Flattens one ClientLogMessage into three text parts, a color category and a time; all
        /// work is done in the constructor and the fields are read-only afterwards.
        /// </summary>
        private class LogData
        {
            public readonly string header;
            public readonly string message;
            public readonly string trace;
            /// <summary>
            /// Stays Other when no filter row matches or when the caller namespace or name is null.
            /// </summary>
            public readonly Categories category;
            public readonly DateTime time;

            public LogData(ClientLogMessage msg)
            {
               time = msg.Time;
                // Trace events are formatted from their Values array; other messages copy header,
                // message and trace, and are then categorized by caller.
                TraceEventLogMessage traceMsg = msg as TraceEventLogMessage;
                if (traceMsg != null)
                {
                    header = "TraceEvent";
                    // Reads Values indexes 0 through 14, so Values must hold at least 15 entries
                    // or this throws; index 14 is printed first, as origin.
                    message = string.Format("origin={14} action={0} st1={1} st2={2} st3={3} level={4} value={5} value2={6} value3={7} string1={8} string2={9} string3={10} date1={11} date2={12} data={13}",
                                            traceMsg.Values[0], traceMsg.Values[1], traceMsg.Values[2],
                                            traceMsg.Values[3], traceMsg.Values[4], traceMsg.Values[5],
                                            traceMsg.Values[6], traceMsg.Values[7], traceMsg.Values[8],
                                            traceMsg.Values[9], traceMsg.Values[10], traceMsg.Values[11],
                                            traceMsg.Values[12], traceMsg.Values[13], traceMsg.Values[14]);

                    category = Categories.Analytics;
                    // Replaces the message time set above with the event's create time.
                    time = traceMsg.CreateTime;
                }
                else
                {
                    header = msg.Header;
                    message = msg.Message;
                    trace = msg.Trace;

                    // Categorization needs both the caller namespace and the caller name;
                    // otherwise the category stays Other.
                    if (msg.CallerNS != null && msg.CallerName != null)
                    {
                        // The first row wins whose namespace is a prefix of the caller namespace
                        // and whose name is null or a prefix of the caller name. For namespace
                        // "Drarorel.ClientSDK.Core" and caller "AnalyticHelpers", the Analytics
                        // row matches before the general SDK row.
                        for (int i = 0; i < filterNameSpaces.Length; i++)
                        {
                            if (msg.CallerNS.StartsWith(filterNameSpaces[i].nameSpace))
                            {
                                if (filterNameSpaces[i].name == null || msg.CallerName.StartsWith(filterNameSpaces[i].name))
                                {
                                    category = filterNameSpaces[i].category;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Exception text is appended on a new line after any existing part, or used alone
                // when that part is null; trace events get this too.
                if (msg.Ex != null)
                {
                    header = header == null ? msg.Ex.ToHeader() : header + Environment.NewLine + msg.Ex.ToHeader();
                    message = message == null ? msg.Ex.ToMessage() : message + Environment.NewLine + msg.Ex.ToMessage();
                    trace = trace == null ? msg.Ex.ToTrace() : trace + Environment.NewLine + msg.Ex.ToTrace();
                }

                if (msg.CustomData != null)
                {
                    string customDataStr = string.Format("{0}|{1}|{2}|{3}|{4}|{5}", msg.CustomData.S1, msg.CustomData.S2, msg.CustomData.S3, msg.CustomData.Value1,
                                                         msg.CustomData.Value2, msg.CustomData.Value3);
                    // Concatenation treats a null message as empty, so the result then begins with
                    // " CustomData("; the values are joined with '|' in S1, S2, S3, Value1,
                    // Value2, Value3 order.
                    message += " CustomData(" + customDataStr + ")";
                }

                if (msg.CallerStack.IsNotNullOrEmpty())
                {
                    // The caller stack gets a newline before and after it; a null trace becomes
                    // just that text.
                    trace += Environment.NewLine + msg.CallerStack + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// One filter row: a namespace prefix, an optional name prefix where null matches any name,
        /// and the category given on a match.
        /// </summary>
        private struct NameCategoryMap
        {
            public string nameSpace;
            public string name;
            public Categories category;
        }

        /// <summary>
        /// Color categories; Other is the default value, kept when nothing matches.
        /// </summary>
        enum Categories
        {
            Other,
            SDK,
            Platform,
            Analytics,
            Social,
        }

        /// <summary>
        /// Color names or hex values, as Unity rich text accepts them, for the header and message
        /// parts.
        /// </summary>
        struct Colors
        {
            public string header;
            public string message;
        }

        /// <summary>
        /// Order matters: AnalyticHelpers must come before the general Drarorel.ClientSDK row, and
        /// the empty namespace with name FB matches any namespace.
        /// </summary>
        private static readonly NameCategoryMap[] filterNameSpaces = new NameCategoryMap[]
        { 
            new NameCategoryMap {nameSpace = "Drarorel.ClientSDK.SocialNetworking", category = Categories.Social},
            new NameCategoryMap {nameSpace = "Facebook", category = Categories.Social},
            new NameCategoryMap {nameSpace = string.Empty, name = "FB", category = Categories.Social},

            new NameCategoryMap {nameSpace = "Drarorel", name = "ApplicationFramework", category = Categories.Platform},   
            new NameCategoryMap {nameSpace = "Drarorel.ClientSDK", name = "AnalyticHelpers", category = Categories.Analytics},  

            new NameCategoryMap {nameSpace = "Drarorel.ClientSDK", category = Categories.SDK},  

            new NameCategoryMap {nameSpace = "Drarorel.Multiplayer", category = Categories.Platform},
            new NameCategoryMap {nameSpace = "Drarorel.Runtime", category = Categories.Platform},
            new NameCategoryMap {nameSpace = "Drarorel.Diagnostics", category = Categories.Platform},
            new NameCategoryMap {nameSpace = "Drarorel.Net", category = Categories.Platform},
        };

        /// <summary>
        /// Maps each Categories value to its colors; SDK and Platform share the same pair.
        /// </summary>
        private static Dictionary<Categories, Colors> categoryToColor = new Dictionary<Categories, Colors>
        {
            { Categories.Other, new Colors { header = "orange", message = "white" } },
            { Categories.SDK, new Colors { header = "green", message = "silver" } },
            { Categories.Platform, new Colors { header = "green", message = "silver" } },
            { Categories.Analytics, new Colors { header = "yellow", message = "silver" } },
            { Categories.Social, new Colors { header = "#FF1493", message = "silver" } },
        };
    }
}
