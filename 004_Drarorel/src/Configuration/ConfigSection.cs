using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.Configuration
{
    /// <summary>
    /// A configuration section. The plain section keeps the &lt;add key="" value=""/&gt; entries of
    /// its node as text and converts them on read; derived sections override Parse to read their
    /// own node into fields or into parameters.
    /// </summary>
    public class ConfigSection
    {
        internal const string DefaultPath = "//drarorel/settings";

        protected CustomTable parameters;
        internal bool found = true;

        public ConfigSection()
        {
            parameters = new CustomTable();
        }

        protected void SetParameters(CustomTable parameters)
        {
            this.parameters = parameters;
        }

        protected internal virtual void Parse(XmlNode rootNode, string xPath)
        {
            XmlNode node = rootNode == null ? null : XmlUtil.GetNode(rootNode, xPath, false);
            found = node != null;
            if (node == null)
            {
                return;
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element || child.Name != "add")
                {
                    continue;
                }

                string key = XmlUtil.GetValue<string>(child, "key");
                if (!string.IsNullOrEmpty(key))
                {
                    parameters.Add(key, XmlUtil.GetValue<string>(child, "value"));
                }
            }
        }

        /// <summary>
        /// A missing or empty entry gives defaultValue. Text converts with the invariant culture;
        /// arrays are comma-separated, TimeSpan as "hh:mm:ss", enums by name.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            object value;
            if (name == null || parameters == null || !parameters.TryGetValue(name, out value) || value == null)
            {
                return defaultValue;
            }

            if (value is T)
            {
                return (T)value;
            }

            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }

            return (T)Convert(text, typeof(T));
        }

        /// <summary>
        /// A relative path from the section is taken below ConfigManager.ApplicationPath.
        /// </summary>
        public string GetApplicationPath(string name, string defaultValue)
        {
            string path = GetValue(name, defaultValue);
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path) || ConfigManager.ApplicationPath == null)
            {
                return path;
            }

            return Path.Combine(ConfigManager.ApplicationPath, path);
        }

        private static object Convert(string text, Type type)
        {
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                string[] items = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Convert(items[i].Trim(), elementType), i);
                }

                return array;
            }

            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }

            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
