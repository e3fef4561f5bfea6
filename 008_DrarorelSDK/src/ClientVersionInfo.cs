/*
 * Reads the client version from a "version.xml" text resource when the singleton is built, and
 * exposes it as four numbers and two strings. UpdateVersion runs the XML loader. The loader scans
 * every "property" element and compares its first attribute with "build.version" or
 * "build.number", taking the second attribute as the value. The version string is split on dots
 * into major, minor and patch, and the build string is parsed on its own. A parse failure is
 * logged and does not stop the scan.
 */
using Drarorel.ClientSDK.Core;
using Drarorel.Diagnostics;
using UnityEngine;

using System.Xml;
using System.IO;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.SDK
{
	public class ClientVersionInfo : Singleton<ClientVersionInfo>
	{
		private string TAG = "ClientVersion";
		private uint major;
		private uint minor;
		private uint patch;
		private uint build;

		private string strBuild;
		private string strVersion;

		private string version;
		private string versionWithBuildNumber;

		public ClientVersionInfo()
		{
			UpdateVersion();
		}

		public uint Major
		{
			get { return major; }
			private set { major = value; }
		}

		public uint Minor
		{
			get { return minor; }
			private set { minor = value; }
		}

		public uint Patch
		{
			get { return patch; }
			private set { patch = value; }
		}

		public uint Build
		{
			get { return build; }
			private set { build = value; }
		}

		public string Version
		{
			get { return version; }
		}

		public string VersionWithBuildNumber
		{
			get { return versionWithBuildNumber; }
		}

		public void UpdateVersion()
		{
			version = LoadVersionInfoFromXMLFile();
			versionWithBuildNumber = version + "." + strBuild;
		}

		private string LoadVersionInfoFromXMLFile()
		{
			TextAsset asset = Resources.Load<TextAsset>("version.xml");
			if (asset != null)
			{
				XmlTextReader reader = new XmlTextReader(new StringReader(asset.text));
				reader.XmlResolver = null;

				while (reader.Read())
				{
					reader.MoveToElement();
					// Attribute order matters: the property name must be attribute 0 and its value
					// attribute 1.
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "property")
					{
						reader.MoveToAttribute(0);
						if (reader.Value == "build.version")
						{
							reader.MoveToAttribute(1);
							strVersion = reader.Value;
							string[] versions = strVersion.Split('.');

							if (!uint.TryParse(versions[0], out major))
								Logger.WriteError(TAG, "Cannot parse major number (uint 0-255), please check /version.xm format {0}.{1}.{2}");

							if (!uint.TryParse(versions[1], out minor))
								Logger.WriteError(TAG, "Cannot parse minor number (uint 0-255), please check /version.xm format {0}.{1}.{2}");

							if (!uint.TryParse(versions[2], out patch))
								Logger.WriteError(TAG, "Cannot parse patch number (uint 0-255), please check /version.xm format {0}.{1}.{2}");

						}
						else if (reader.Value == "build.number")
						{
							reader.MoveToAttribute(1);
							strBuild = reader.Value;
							if (!uint.TryParse(strBuild, out build))
								Logger.WriteError(TAG, "Cannot parse build number (uint 0-255), please check version.xml");
						}
					}
				}

				// This is null when the file has no build.version property, so Version is null
				// too.
				return strVersion;
			}
			else
			{
				// A missing resource zeroes all four numbers but leaves strBuild as it was.
				Build = Minor = Patch = Major = 0;
				return "0.0.0";
			}
		}
	}
}
