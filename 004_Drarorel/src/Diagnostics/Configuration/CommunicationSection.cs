/*
 * Reads the communication settings once through ConfigManager and exposes them as read-only
 * values. Parse finds the communication node, then its connection, timeout, http (with a nested
 * comet node) and tcp child nodes, taking each value or a default. Unparseable enum text falls
 * back to a default with a warning. A missing http or tcp URI throws, so those two values are
 * required. Parse also pushes the gzip threshold into CompressionUtil.
 */
using System;
using System.Xml;
using Drarorel.Configuration;
using Drarorel.Net;
using Drarorel.Principal;
using Drarorel.Utilities;

namespace Drarorel.Diagnostics.Configuration
{
    /// <summary>
    /// Communication settings read from the "//drarorel/communication" XML node, with a default for
    /// each missing value.
    /// </summary>
    public class CommunicationSection : ConfigSection
    {
        /// <summary>
        /// Cache behind Instance, filled on first access.
        /// </summary>
        private static CommunicationSection instance;
        private ConnectionType preferredConnection;
        private ContentFormat contentFormat;
        private int protocolVersion;
        private int gzipThresholdBytes;
        private bool connectionAutoReconnect;
        private string connectionAutoReconnectAlgorithm;
        private int connectionAutoReconnectInterval;
        private bool connectionUserConnectOnReconnect;
        private bool timeoutEnabled;
        private int timeoutConnect;
        private int timeoutRequest;
        private string httpUri;
        private int httpCometGuardMinDelayMilis;
        private string tcpUri;
        private int connectionCloseAfterSuspendMilis;

        public CommunicationSection()
        {
        }

        public static CommunicationSection Instance
        {
            // The first read loads and parses the section; later reads return the same object.
            get { return instance ?? (instance = ConfigManager.GetSection<CommunicationSection>(null)); }
        }

        public ConnectionType PreferredConnection
        {
            get { return preferredConnection; }
        }

        public ContentFormat ContentFormat
        {
            get { return contentFormat; }
        }

        public int ProtocolVersion
        {
            get { return protocolVersion; }
        }

        public int GzipThresholdBytes
        {
            get { return gzipThresholdBytes; }
        }

        public bool ConnectionAutoReconnect
        {
            get { return connectionAutoReconnect; }
        }

        public string ConnectionAutoReconnectAlgorithm
        {
            get { return connectionAutoReconnectAlgorithm; }
        }

        public int ConnectionAutoReconnectInterval
        {
            get { return connectionAutoReconnectInterval; }
        }

        public bool ConnectionUserConnectOnReconnect
        {
            get { return connectionUserConnectOnReconnect; }
        }

        public bool TimeoutEnabled
        {
            get { return timeoutEnabled; }
        }

        public int TimeoutConnect
        {
            get { return timeoutConnect; }
        }

        public int TimeoutRequest
        {
            get { return timeoutRequest; }
        }

        public string HttpUri
        {
            get { return httpUri; }
        }

        public int HttpCometGuardMinDelayMilis
        {
            get { return httpCometGuardMinDelayMilis; }
        }

        public string TcpUri
        {
            get { return tcpUri; }
        }

        public int ConnectionCloseAfterSuspendMilis
        {
            get { return connectionCloseAfterSuspendMilis; }
        }

        protected internal override void Parse(XmlNode rootNode, string xPath)
        {
            // Searches rootNode with the absolute path "//drarorel/communication".
            XmlNode communicationNode = XmlUtil.GetNode(rootNode, "//drarorel/communication", false);
            // Defaults to 40000 when absent.
            protocolVersion = XmlUtil.GetValue(communicationNode, "protocolVersion", 40000);
            try
            {
                // Enum.Parse ignores case here, so "http" and "HTTP" both work. Unknown names land
                // in the catch and become Http.
                preferredConnection = (ConnectionType)Enum.Parse(typeof(ConnectionType),
                    XmlUtil.GetValue(communicationNode, "preferredConnection", ConnectionType.Http.ToString()), true);
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex, "Config.CommunicationSection.Parse",
                    "Error parsing field 'preferredConnection'. Defaulting to Http.");
                preferredConnection = ConnectionType.Http;
            }

            try
            {
                // The default text is "json", matched against ContentFormat without regard to
                // case.
                contentFormat = (ContentFormat)Enum.Parse(typeof(ContentFormat),
                    XmlUtil.GetValue(communicationNode, "contentFormat", "json"), true);
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex, "Config.CommunicationSection.Parse",
                    "Error parsing field 'contentFormat'. Defaulting to json.");
                contentFormat = ContentFormat.Json;
            }

            gzipThresholdBytes = XmlUtil.GetValue(communicationNode, "gzipThresholdBytes", 1024);
            // Side effect: the static CompressionUtil threshold follows this config value.
            CompressionUtil.ThresholdBytes = gzipThresholdBytes;

            // Connection defaults: autoReconnect true, interval 5000, userConnectOnReconnect true,
            // closeAfterSuspend 10000, and an empty algorithm name.
            XmlNode temp = XmlUtil.GetNode(communicationNode, "connection", false);
            connectionAutoReconnect = XmlUtil.GetValue(temp, "autoReconnect", true);
            connectionAutoReconnectAlgorithm = XmlUtil.GetValue(temp, "autoReconnectAlgorithm", string.Empty);
            connectionAutoReconnectInterval = XmlUtil.GetValue(temp, "autoReconnectInterval", 5000);
            connectionUserConnectOnReconnect = XmlUtil.GetValue(temp, "userConnectOnReconnect", true);
            connectionCloseAfterSuspendMilis = XmlUtil.GetValue(temp, "closeAfterSuspendMilis", 10000);

            // Timeout defaults: enabled, 5000 for connect and 20000 for request.
            temp = XmlUtil.GetNode(communicationNode, "timeout", false);
            timeoutEnabled = XmlUtil.GetValue(temp, "enabled", true);
            timeoutConnect = XmlUtil.GetValue(temp, "connect", 5000);
            timeoutRequest = XmlUtil.GetValue(temp, "request", 20000);

            temp = XmlUtil.GetNode(communicationNode, "http", false);
            httpUri = XmlUtil.GetValue(temp, "uri", string.Empty);
            // There is no default URI. An empty value stops parsing with an ArgumentException
            // naming http.uri, and the later fields, tcpUri among them, stay unset.
            if (httpUri.IsNullOrEmpty())
            {
                throw new ArgumentException("Config value missing!", "http.uri");
            }

            // The comet node is looked up under the http node, not under the communication node.
            temp = XmlUtil.GetNode(temp, "comet", false);
            // Clamped to 1000..10000: 500 becomes 1000, 20000 becomes 10000, and an absent value
            // gives 3000.
            httpCometGuardMinDelayMilis = Math.Max(1000,
                Math.Min(XmlUtil.GetValue(temp, "guardMinDelayMilis", 3000), 10000));

            temp = XmlUtil.GetNode(communicationNode, "tcp", false);
            tcpUri = XmlUtil.GetValue(temp, "uri", string.Empty);
            // Required, like the HTTP URI.
            if (tcpUri.IsNullOrEmpty())
            {
                throw new ArgumentException("Config value missing!", "tcp.uri");
            }
        }
    }
}
