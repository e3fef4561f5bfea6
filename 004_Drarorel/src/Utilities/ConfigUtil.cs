/*
 * Static façade over ConfigManager for reading configuration values. Getters without a section
 * name read from a default section that is looked up once and kept. Getters with a section name
 * look the section up on every call and throw when it does not exist. GetValue reads an attribute
 * from a node that an XPath picks out of the configuration root. Path properties pass through to
 * ConfigManager, except the relative resources path, which is a constant.
 */
using System;
using System.Xml;

namespace Drarorel.Utilities
{
    using Drarorel.Configuration;

    public static class ConfigUtil
    {
        #region MemberVariables

        #region Constants

        /// <summary>
        /// Resources relative public path.
        /// </summary>
        public const String RESOURCES_RELATIVE_PATH = "Assets/Resources";
        /// <summary>
        /// Public Resources directory name.
        /// </summary>
        public const String RESOURCES_DIR = "Resources";
        
        #endregion

        #region AutomaticVariables

        /// <summary>
        /// Cache for DefaultSection; only that property assigns it.
        /// </summary>
        private static ConfigSection section;

        #endregion

        #endregion

        #region Properties

        public static String ApplicationPath
        {
            get { return ConfigManager.ApplicationPath; }
        }

        private static ConfigSection DefaultSection
        {
            // Looks up the section with a null name on first use and keeps it. A null result is
            // not stored, so each later access queries ConfigManager again.
            get { return section ?? (section = ConfigManager.GetSection<ConfigSection>(null)); }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Adds an event handler that listens to configuration settings changes.
        /// </summary>
        public static void AddListener(Action changedHandler, Boolean performAfterRegister = false)
        {
            // The handler is invoked synchronously, once, and only when performAfterRegister is
            // true.
            if (performAfterRegister) { changedHandler(); }
        }

        #region GetSection

        /// <summary>
        /// Gets the specified configuration section.
        /// </summary>
        public static TConfigSection GetSection<TConfigSection>(String name = default(String)) where TConfigSection : ConfigSection, new()
        {
            // Passes the name straight through, so the default null name reaches ConfigManager
            // unchanged.
            return ConfigManager.GetSection<TConfigSection>(name);
        }

        public static ConfigSection GetDefaultSection(String name = default(String), Boolean throwIfNotExists = false)
        {
            // This local shadows the cached static field, so this method neither reads nor fills
            // the DefaultSection cache.
            ConfigSection section = ConfigManager.GetSection<ConfigSection>(name);
            if (section == null && throwIfNotExists)
            {
                // The message includes the requested name; a null name shows as an empty quoted
                // name.
                throw new ApplicationException("Not exists config section '" + name + "'!");
            }

            return section;
        }

        #endregion

        #region GetValue

        /// <summary>
        /// Get value from default section.
        /// </summary>
        public static Boolean GetBoolean(String name, Boolean defaultValue = false)
        {
            // Each default-section getter hands its defaultValue to ConfigSection.GetValue, and
            // the type of that value picks the GetValue overload.
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static Int16 GetInt16(String name, Int16 defaultValue = 0x0)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static Int32 GetInt32(String name, Int32 defaultValue = 0x0)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static Int64 GetInt64(String name, Int64 defaultValue = 0x0L)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        /// <summary>
        /// Double and Single default to NaN, so a caller that omits a default gets NaN, not 0,
        /// wherever GetValue falls back to it.
        /// </summary>
        public static Double GetDouble(String name, Double defaultValue = Double.NaN)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static Single GetSingle(String name, Single defaultValue = Single.NaN)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static TimeSpan GetTimeSpan(String name, TimeSpan defaultValue)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static TimeSpan GetTimeSpan(String name)
        {
            return DefaultSection.GetValue(name, default(TimeSpan));
        }

        public static DateTime GetDateTime(String name, DateTime defaultValue)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static DateTime GetDateTime(String name)
        {
            return DefaultSection.GetValue(name, default(DateTime));
        }

        /// <summary>
        /// A call with two strings binds here, because the section overload below has no optional
        /// default. GetString("a", "b") reads key "a" from the default section with default "b".
        /// </summary>
        public static String GetString(String name, String defaultValue = null)
        {
            return DefaultSection.GetValue(name, defaultValue);
        }

        public static String[] GetStringArray(String name)
        {
            // The typed null default selects the array overload of GetValue; the other array
            // getters work the same way.
            return DefaultSection.GetValue(name, (String[])null);
        }

        public static Int32[] GetInt32Array(String name)
        {
            return DefaultSection.GetValue(name, (Int32[])null);
        }

        public static Int64[] GetInt64Array(String name)
        {
            return DefaultSection.GetValue(name, (Int64[])null);
        }

        public static Double[] GetDoubleArray(String name)
        {
            return DefaultSection.GetValue(name, (Double[])null);
        }

        public static String GetApplicationPath(String name, String defaultValue = null)
        {
            return DefaultSection.GetApplicationPath(name, defaultValue);
        }

        /// <summary>
        /// Extracts value by XPath expression and section attribute name.
        /// <para>example: GetValue('appSettings/certificates/certificate', 'password').</para>
        /// </summary>
        /// <typeparam name="TValue">Result value type</typeparam>
        public static TValue GetValue<TValue>(String xPath, String attributeName, TValue defaultValue = default(TValue)) where TValue : IComparable
        {
            // A missing node yields defaultValue without reading any attribute.
            XmlNode node = XmlUtil.GetNode(ConfigManager.RootNode, xPath, false);
            return (node == null) ? defaultValue : XmlUtil.GetValue<TValue>(node, attributeName, defaultValue);
        }

        public static Boolean GetBoolean(String section, String name, Boolean defaultValue = false)
        {
            // Section overloads call GetDefaultSection with throwIfNotExists true. A missing
            // section throws ApplicationException, while the value lookup itself still receives
            // defaultValue.
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static Int16 GetInt16(String section, String name, Int16 defaultValue = 0x0)
        {
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static Int32 GetInt32(String section, String name, Int32 defaultValue = 0x0)
        {
            // Overload choice follows the argument types. GetInt32("x", 5) reads key "x" from the
            // default section, while GetInt32("sec", "x") reads key "x" from section "sec" with
            // default 0.
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static Int64 GetInt64(String section, String name, Int64 defaultValue = 0x0L)
        {
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static Double GetDouble(String section, String name, Double defaultValue = Double.NaN)
        {
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static Single GetSingle(String section, String name, Single defaultValue = Single.NaN)
        {
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static TimeSpan GetTimeSpan(String section, String name, TimeSpan defaultValue)
        {
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static TimeSpan GetTimeSpan(String section, String name)
        {
            return GetDefaultSection(section, true).GetValue(name, default(TimeSpan));
        }

        public static DateTime GetDateTime(String section, String name, DateTime defaultValue)
        {
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static DateTime GetDateTime(String section, String name)
        {
            return GetDefaultSection(section, true).GetValue(name, default(DateTime));
        }

        public static String GetString(String section, String name, String defaultValue)
        {
            // Unlike the default-section GetString, this overload requires defaultValue.
            return GetDefaultSection(section, true).GetValue(name, defaultValue);
        }

        public static String[] GetStringArray(String section, String name)
        {
            return GetDefaultSection(section, true).GetValue(name, (String[])null);
        }

        public static Int32[] GetInt32Array(String section, String name)
        {
            return GetDefaultSection(section, true).GetValue(name, (Int32[])null);
        }

        public static Int64[] GetInt64Array(String section, String name)
        {
            return GetDefaultSection(section, true).GetValue(name, (Int64[])null);
        }

        public static Double[] GetDoubleArray(String section, String name)
        {
            return GetDefaultSection(section, true).GetValue(name, (Double[])null);
        }

        #endregion

        #endregion

        #region PublicPathMethods

        public static String ApplicationCachePath
        {
            // The path properties forward to ConfigManager on each access; nothing is cached here.
            get { return ConfigManager.ApplicationCachePath; }
        }

        public static String ApplicationDataPath
        {
            get { return ConfigManager.ApplicationDataPath; }
        }

        public static String ApplicationStreamingAssetsPath
        {
            get { return ConfigManager.ApplicationStreamingAssetsPath; }
        }

        public static String ApplicationResourcesPathRelative
        {
            // Returns the constant rather than asking ConfigManager.
            get { return RESOURCES_RELATIVE_PATH; }
        }
        #endregion
    }
}
