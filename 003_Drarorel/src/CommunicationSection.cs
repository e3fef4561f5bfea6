/*
 * Reads the client's communication settings from the drarorel/communication XML element into
 * fields exposed through read-only properties. Instance loads the section through ConfigManager on
 * first use and caches it. Parse gives each field a default when its value is absent, and logs and
 * falls back when an enum name cannot be parsed. It also clamps the comet guard delay, pushes the
 * gzip threshold into CompressionUtil, and throws when the http or tcp URI is missing.
 */
using System;
using System.Xml;
using Drarorel.Configuration;
using Drarorel.Principal;
using Drarorel.Utilities;

namespace Drarorel
{
	namespace Diagnostics.Configuration
	{
		internal class CommunicationSection : ConfigSection
		{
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
			
			public CommunicationSection() { }

			public static CommunicationSection Instance
			{
				// Loaded through ConfigManager on first access and reused on later calls.
				get { return instance ?? (instance = ConfigManager.GetSection<CommunicationSection>()); }
			}

			public ConnectionType PreferredConnection { get { return preferredConnection; } }
			public ContentFormat ContentFormat { get { return contentFormat; } }
			public int ProtocolVersion { get { return protocolVersion; } }
			public int GzipThresholdBytes { get { return gzipThresholdBytes; } }
			public bool ConnectionAutoReconnect { get { return connectionAutoReconnect; } }
			public string ConnectionAutoReconnectAlgorithm { get { return connectionAutoReconnectAlgorithm; } }
			public int ConnectionAutoReconnectInterval { get { return connectionAutoReconnectInterval; } }
			public bool ConnectionUserConnectOnReconnect { get { return connectionUserConnectOnReconnect; } }
			public bool TimeoutEnabled { get { return timeoutEnabled; } }
			public int TimeoutConnect { get { return timeoutConnect; } }
			public int TimeoutRequest { get { return timeoutRequest; } }
			public string HttpUri { get { return httpUri; } }
			public int HttpCometGuardMinDelayMilis { get { return httpCometGuardMinDelayMilis; } }
			public string TcpUri { get { return tcpUri; } }

			protected internal override void Parse(XmlNode rootNode, string xPath)
			{
				XmlNode node = null;

				// The "//" path finds the element anywhere in the document that contains rootNode.
				node = XmlUtil.GetNode(rootNode, "//drarorel/communication");
				protocolVersion = XmlUtil.GetValue(node, "protocolVersion", 40000);
				try
				{
					// Matching ignores case, so "http" and "HTTP" both parse; an unknown name is
					// logged and replaced by Http.
					this.preferredConnection = (ConnectionType)Enum.Parse(typeof(ConnectionType),
						XmlUtil.GetValue(node, "preferredConnection", "Http"),
						true);
				}
				catch (Exception e)
				{
					Logger.WriteError(e, "Config.CommunicationSection.Parse", "Error parsing field 'preferredConnection'. Defaulting to Http.");
					this.preferredConnection = ConnectionType.Http;
				}
				try
				{
					this.contentFormat = (ContentFormat)Enum.Parse(typeof(ContentFormat),
						XmlUtil.GetValue(node, "contentFormat", "json"),
						true);
				}
				catch (Exception e)
				{
					Logger.WriteError(e, "Config.CommunicationSection.Parse", "Error parsing field 'contentFormat'. Defaulting to json.");
					this.contentFormat = ContentFormat.Json;
				}

				this.gzipThresholdBytes = XmlUtil.GetValue(node, "gzipThresholdBytes", 1024);
				// Side effect: both CompressionUtil thresholds are set globally, so parsing this
				// section changes compression thresholds for all of its users.
				Utilities.CompressionUtil.CompressBytesLength = this.gzipThresholdBytes;
				Utilities.CompressionUtil.CompressInternalBytesLength = this.gzipThresholdBytes;

				XmlNode childNode = XmlUtil.GetNode(node, "connection");
				connectionAutoReconnect = XmlUtil.GetValue(childNode, "autoReconnect", true);
				connectionAutoReconnectAlgorithm = XmlUtil.GetValue(childNode, "autoReconnectAlgorithm", string.Empty);
				connectionAutoReconnectInterval = XmlUtil.GetValue(childNode, "autoReconnectInterval", 5000);
				connectionUserConnectOnReconnect = XmlUtil.GetValue(childNode, "userConnectOnReconnect", true);

				childNode = XmlUtil.GetNode(node, "timeout");
				timeoutEnabled = XmlUtil.GetValue(childNode, "enabled", true);
				timeoutConnect = XmlUtil.GetValue(childNode, "connect", 5000);
				timeoutRequest = XmlUtil.GetValue(childNode, "request", 20000);

				childNode = XmlUtil.GetNode(node, "http");
				httpUri = XmlUtil.GetValue(childNode, "uri", string.Empty);
				// A missing or empty http uri aborts Parse with ArgumentException; the fields read
				// above keep their new values, and the compression thresholds are already set.
				if (StringUtil.IsNullOrEmpty(httpUri))
				{
					throw new ArgumentException("Config value missing!", "http.uri");
				}
				childNode = XmlUtil.GetNode(childNode, "comet");
				// Clamped to 1000–10000 ms: 500 becomes 1000, 20000 becomes 10000, and an absent
				// value gives 3000.
				httpCometGuardMinDelayMilis = Math.Max(1000, Math.Min(XmlUtil.GetValue(childNode, "guardMinDelayMilis", 3000), 10000));

				childNode = XmlUtil.GetNode(node, "tcp");
				tcpUri = XmlUtil.GetValue(childNode, "uri", string.Empty);
				// The tcp uri is required too, whatever the preferred connection is.
				if (StringUtil.IsNullOrEmpty(tcpUri))
				{
					throw new ArgumentException("Config value missing!", "tcp.uri");
				}
			}
		}
	}
}
