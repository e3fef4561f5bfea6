/*
 * Reads the app version once, from a version.xml text resource, when the singleton instance is
 * constructed, and exposes the parsed numbers and strings.
 */
using System.Xml;
using Drarorel.Diagnostics;
using System.IO;
using UnityEngine;


namespace Drarorel.ClientSDK.Core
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

		public uint Major
		{
			get{ return this.major;}
			private set{ this.major = value;}
		}
		public uint Minor
		{
			get{ return this.minor;}
			private set{ this.minor = value;}
		}
		public uint Patch
		{
			get{ return this.patch;}
			private set{ this.patch = value;}
		}
		public uint Build
		{
			get{ return this.build;}
			private set{ this.build = value;}
		}
		public string Version
		{
			get{ return this.version;}
		}
		public string VersionWithBuildNumber
		{
			get{ return this.versionWithBuildNumber;}
		}

		public ClientVersionInfo()
		{
			version = LoadVersionInfoFromXMLFile();
			versionWithBuildNumber = this.version + "." + strBuild;
		}

		private string LoadVersionInfoFromXMLFile()
		{
			var textAsset = Resources.Load<TextAsset>("version.xml");
			if(textAsset != null)
			{
				var stringReader = new StringReader(textAsset.text);
				var reader = new XmlTextReader(stringReader);
				// A null resolver stops the reader from fetching external DTDs or entities.
				reader.XmlResolver = null;
				while (reader != null && reader.Read()) 
				{
					reader.MoveToElement ();
					// Only property elements are read; their first attribute names the setting and
					// their second attribute holds its value, matched by position rather than by
					// attribute name.
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "property")
					{
						reader.MoveToAttribute (0);
						if (reader.Value == "build.version") 
						{
							reader.MoveToAttribute (1);
							this.strVersion = reader.Value;
							// Expects at least three dot-separated parts; any parts after the
							// third are ignored.
							var strNumbers = strVersion.Split('.');
							// On a failed parse, TryParse sets the field to 0 and an error is
							// logged.
							if (!uint.TryParse(strNumbers [0], out this.major)) 
								Logger.WriteError (TAG, "Cannot parse major number (uint 0-255), please check /version.xm format {0}.{1}.{2}");
							if (!uint.TryParse(strNumbers [1], out this.minor)) 
								Logger.WriteError (TAG, "Cannot parse minor number (uint 0-255), please check /version.xm format {0}.{1}.{2}");
							if (!uint.TryParse(strNumbers [2], out this.patch)) 
								Logger.WriteError (TAG, "Cannot parse patch number (uint 0-255), please check /version.xm format {0}.{1}.{2}");
						}
						else if (reader.Value == "build.number") 
						{
							reader.MoveToAttribute (1);
							this.strBuild = reader.Value;
							if (!uint.TryParse(strBuild, out this.build))
								Logger.WriteError(TAG, "Cannot parse build number (uint 0-255), please check version.xml");
						}
					}
				}
				// Returns null when the resource has no build.version property, which makes
				// Version null.
				return this.strVersion;
			}
			// Reached only when the resource is missing; all numbers are then set to zero.
			this.Build = this.Patch = this.Minor = this.Major = 0;
			return "0.0.0";
		}
	}
}
