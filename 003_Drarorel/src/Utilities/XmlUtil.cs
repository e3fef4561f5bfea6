/*
 * Reads values out of XmlNode trees. GetNodeValue evaluates a real XPath expression, GetNode walks
 * a simple slash-separated path of child element names, and GetValue parses an attribute into a
 * typed value, falling back to a default. The throwEx flag chooses between an exception and null
 * when the node or path is missing.
 */
namespace Drarorel.Utilities {
    using System;
    using System.Xml;
    
    public static class XmlUtil {

        public static string GetNodeValue(XmlNode node, string xPath, bool throwEx = true) {
            if (node == null) {
                if (throwEx) {
                    throw new ArgumentNullException("node");
                }
                return null;
            }
            
            if (string.IsNullOrEmpty(xPath)) {
                if (throwEx) {
                    throw new ArgumentNullException(node.Name + " - xPath");
                }
                return null;
            }

            // Full XPath is used here, so a leading "//" searches descendants. Only the first
            // match's text is returned, or null when nothing matches.
            XmlNode x = node.SelectSingleNode(xPath);
            return x == null ? null : x.InnerText;
        }

        public static XmlNode GetNode(XmlNode node, string xPath, bool throwEx = true) {
            if (node == null) {
                if (throwEx) {
                    throw new ArgumentNullException("node");
                }
                return null;
            }
            
            if (StringUtil.IsNullOrEmpty(xPath)) {
                if (throwEx) {
                    throw new ArgumentNullException(node.Name + " - xPath");
                }
                return null;
            }

            // One leading "//" or "/" and one trailing "/" are stripped, so "//a/b/" becomes
            // "a/b". The path is then followed only through direct children, so "//" here does not
            // search descendants.
            if (xPath.StartsWith("//")) {
                xPath = xPath.Substring(2);
            } else if (xPath.StartsWith("/")) {
                xPath = xPath.Substring(1);
            }
            if (xPath.EndsWith("/")) {
                xPath = xPath.Substring(0, xPath.Length - 1);
            }
            string[] paths = xPath.Split(new char[] { '/' });

            for (int i = 0; i < paths.Length; i++) {
                // The indexer returns the first child element with that exact name. Each segment
                // is taken as a plain element name, and a missing step returns null.
                XmlElement element = node[paths[i]];
                if (element == null) {
                    return null;
                }
                node = element;
            }

            return node;
        }

        public static TValue GetValue<TValue>(XmlNode elementNode, string attributeName, TValue defaultValue = default(TValue)) where TValue : IComparable {
            if (elementNode == null || elementNode.Attributes == null) {
                return defaultValue;
            }

            var attr = elementNode.Attributes[attributeName];
            if (attr == null || StringUtil.IsNullOrEmpty(attr.InnerText)) {
                // not dirty -  if attribute is empty or without value, declare that there is no new data 
                return defaultValue;
            }

            // Tested on defaultValue's runtime type. This works even when the default is omitted,
            // because default(TimeSpan) boxes as a TimeSpan. Unparsable text returns the default
            // instead of throwing.
            if (defaultValue is TimeSpan) {
                TimeSpan ts;
                if (TimeSpan.TryParse(attr.InnerText, out ts)) {
                    return (TValue)(object)ts;
                }
                return defaultValue;
            }

            if (defaultValue is Enum) {
                // Names are matched ignoring case, and an unknown name throws ArgumentException.
                return (TValue)Enum.Parse(typeof(TValue), attr.InnerText, true);
            }
            
            // Convert.ChangeType here uses the current thread culture, so how numbers with decimal
            // separators are read depends on it. Text that cannot be converted throws.
            return (TValue)Convert.ChangeType(attr.InnerText, typeof(TValue));
        }
    }

}
