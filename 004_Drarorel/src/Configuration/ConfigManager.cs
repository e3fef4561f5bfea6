using System;
using System.Collections.Generic;
using System.Xml;

namespace Drarorel.Configuration
{
    /// <summary>
    /// Holds the application's configuration XML (root element &lt;drarorel&gt;) and the
    /// application paths, and hands out the sections read from it. A section is parsed on first
    /// request and kept until Init or Clear.
    /// </summary>
    public static class ConfigManager
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, ConfigSection> sections = new Dictionary<string, ConfigSection>();
        private static XmlDocument document;
        private static string applicationPath;
        private static string applicationCachePath;
        private static string applicationDataPath;
        private static string applicationStreamingAssetsPath;

        /// <summary>
        /// The configuration document; section paths such as "//drarorel/communication" start
        /// from here. Null before Init.
        /// </summary>
        public static XmlNode RootNode
        {
            get { return document; }
        }

        /// <summary>
        /// The persisted data path; local data files go below it.
        /// </summary>
        public static string ApplicationPath
        {
            get { return applicationPath; }
        }

        public static string ApplicationCachePath
        {
            get { return applicationCachePath; }
        }

        public static string ApplicationDataPath
        {
            get { return applicationDataPath; }
        }

        public static string ApplicationStreamingAssetsPath
        {
            get { return applicationStreamingAssetsPath; }
        }

        /// <summary>
        /// Loads the configuration XML and the paths. Sections read before are dropped, so they
        /// are parsed again from the new document. Empty or malformed XML throws.
        /// </summary>
        public static void Init(string configXml, string persistedDataPath, string cacheDataPath, string dataPath,
            string streamingAssetsPath)
        {
            if (string.IsNullOrEmpty(configXml))
            {
                throw new ArgumentNullException("configXml", "Configuration XML is empty!");
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(configXml);
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "drarorel")
            {
                throw new XmlException("Configuration root element must be 'drarorel'!");
            }

            lock (sync)
            {
                document = doc;
                applicationPath = persistedDataPath;
                applicationCachePath = cacheDataPath;
                applicationDataPath = dataPath;
                applicationStreamingAssetsPath = streamingAssetsPath;
                sections.Clear();
            }
        }

        public static void Clear()
        {
            lock (sync)
            {
                document = null;
                applicationPath = null;
                applicationCachePath = null;
                applicationDataPath = null;
                applicationStreamingAssetsPath = null;
                sections.Clear();
            }
        }

        /// <summary>
        /// A typed section parses its own node and always comes back, with defaults for what the
        /// XML lacks. A plain ConfigSection reads the key/value entries of &lt;settings&gt; (no name)
        /// or of the element named by name; a named one that is not in the XML gives null.
        /// </summary>
        public static TConfigSection GetSection<TConfigSection>(string name = null)
            where TConfigSection : ConfigSection, new()
        {
            string key = typeof(TConfigSection).FullName + "|" + name;
            lock (sync)
            {
                ConfigSection section;
                if (!sections.TryGetValue(key, out section))
                {
                    section = new TConfigSection();
                    section.Parse(document, name == null ? ConfigSection.DefaultPath : "//drarorel/" + name);
                    sections[key] = section;
                }

                if (name != null && !section.found)
                {
                    return null;
                }

                return (TConfigSection)section;
            }
        }
    }
}
