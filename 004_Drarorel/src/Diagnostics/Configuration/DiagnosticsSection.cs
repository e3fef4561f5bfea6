/*
 * Holds the diagnostics switches and the log-file retention age; Parse fills them from XML, and
 * Instance fetches the section from ConfigManager. Fields start at their defaults, with only the
 * console on and files kept for seven days, and Parse changes a field only through what GetValue
 * returns for its name. GetLogFilename builds per-session log paths under the application's data
 * directory.
 */
using System;
using System.IO;
using System.Xml;
using Drarorel.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Diagnostics.Configuration
{
    /// <summary>
    /// Diagnostics settings read from the "//drarorel/diagnostics" node and its &lt;file&gt; child.
    /// They are the defaults behind the trace descriptor's profile values.
    /// </summary>
    public class DiagnosticsSection : ConfigSection
    {
        private bool debugSDK;
        private bool debugStackTrace;
        private bool logServiceCall;
        private bool logServiceResponse;
        private bool trafficStatisticsEnabled;
        private bool consoleEnabled = true;
        private bool fileEnabled;
        /// <summary>
        /// Starts at seven days; Parse may replace it from the file element's removeOlder value.
        /// </summary>
        private TimeSpan fileRemoveOlder = TimeSpan.FromDays(7);

        public DiagnosticsSection()
        {
        }

        public static DiagnosticsSection Instance
        {
            get { return ConfigManager.GetSection<DiagnosticsSection>(); }
        }

        public bool DebugSDK
        {
            get { return debugSDK; }
        }

        public bool DebugStackTrace
        {
            get { return debugStackTrace; }
        }

        public bool LogServiceCall
        {
            get { return logServiceCall; }
        }

        public bool LogServiceResponse
        {
            get { return logServiceResponse; }
        }

        public bool TrafficStatisticsEnabled
        {
            get { return trafficStatisticsEnabled; }
        }

        public bool ConsoleEnabled
        {
            get { return consoleEnabled; }
        }

        public bool FileEnabled
        {
            get { return fileEnabled; }
        }

        public TimeSpan FileRemoveOlder
        {
            get { return fileRemoveOlder; }
        }

        /// <summary>
        /// The log file for a session started at time: "yyyyMMdd_HH-mm-ss.log" in the data
        /// directory, the name form the log clean-up parses back. Null without an application
        /// path.
        /// </summary>
        public string GetLogFilename(DateTime time)
        {
            if (string.IsNullOrEmpty(ConfigManager.ApplicationPath))
            {
                return null;
            }

            string directory = Path.Combine(ConfigManager.ApplicationPath, "data");
            // Created on every call so the returned path can be opened at once; nothing happens
            // when the directory already exists.
            Directory.CreateDirectory(directory);
            // A session started at 14:05:09 gets a name ending in _14-05-09.log; hyphens replace
            // colons, which Windows file names cannot hold.
            return Path.Combine(directory, time.ToString("yyyyMMdd_HH-mm-ss") + ".log");
        }

        protected internal override void Parse(XmlNode rootNode, string xPath)
        {
            XmlNode node = rootNode == null ? null : XmlUtil.GetNode(rootNode, "//drarorel/diagnostics", false);
            if (node == null)
            {
                // With no root or no diagnostics node, every field keeps its present value.
                return;
            }

            debugSDK = XmlUtil.GetValue(node, "debugSDK", debugSDK);
            debugStackTrace = XmlUtil.GetValue(node, "debugStackTrace", debugStackTrace);
            logServiceCall = XmlUtil.GetValue(node, "logServiceCall", logServiceCall);
            logServiceResponse = XmlUtil.GetValue(node, "logServiceResponse", logServiceResponse);
            // The XML names differ from the properties here and below: trafficStatistics and
            // console, not the Enabled forms.
            trafficStatisticsEnabled = XmlUtil.GetValue(node, "trafficStatistics", trafficStatisticsEnabled);
            consoleEnabled = XmlUtil.GetValue(node, "console", consoleEnabled);

            // The file settings live on a child element, read separately from the node above.
            XmlNode fileNode = XmlUtil.GetNode(node, "file", false);
            fileEnabled = XmlUtil.GetValue(fileNode, "enabled", fileEnabled);
            fileRemoveOlder = XmlUtil.GetValue(fileNode, "removeOlder", fileRemoveOlder);
        }
    }
}
