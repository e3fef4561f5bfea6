/*
 * Reads typed settings from the application's configuration through ConfigManager. Name-only
 * getters read from one default section, fetched on first use and then kept in a static field.
 * Getters that also take a section name look that section up on every call and throw when it is
 * missing. GetValue with an XPath skips sections and reads an attribute from the XML root node.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using Drarorel.Configuration;
using Drarorel.Runtime;

namespace Drarorel.Utilities {
	/// <summary>
	/// 配置参数获取。
	/// 参数，来自配置文件 "App.config".
	/// <para>
	/// i.e.:
	/// ConfigUtil.GetInt32("section.item.name");
	/// ConfigUtil.GetString("section.item.name");
	/// </para>
	/// </summary>
	public static class ConfigUtil {
		// default section
		private static ConfigSection section;
		

		#region Property
		/// <summary>
		/// 应用程序目录
		/// </summary>
		public static string ApplicationPath {
			// Forwards to ConfigManager on each read; nothing is cached here.
			get { return ConfigManager.ApplicationPath; }
		}
		private static ConfigSection DefaultSection {
			get {
				// The first access asks ConfigManager for the section with a null name and stores
				// the result. Later reads reuse it, and nothing in this class clears it. If the
				// lookup returns null, the ?? runs the lookup again on the next access.
				return section ?? (section = ConfigManager.GetSection<ConfigSection>(null));
			}
		}
		#endregion

		public static void AddListener(Action changedHandler, bool invokeAfterRegister = false) {
		}

		/// <summary>
		/// 获取配置节内容，可自定义解析配置节
		/// </summary>
		public static TConfigSection GetSection<TConfigSection>(string name = null)
			where TConfigSection : ConfigSection, new() {
			return ConfigManager.GetSection<TConfigSection>(name);
		}

		/// <summary>
		/// 获取默认的配置节内容，如果参数为空表示获取系统默认的配置节，此方法不推荐使用
		/// </summary>
		/// <param name="name">配置节名称，如果为空表示系统默认的配置</param>
		/// <param name="throwIfNotExists">如果不存在该配置节，是否抛出异常，默认false</param>
		/// <returns>配置节，不存在时为 null</returns>
		public static ConfigSection GetDefaultSection(string name = null, bool throwIfNotExists = false) {
			// This local hides the static field, so this method never reads or fills the
			// default-section cache.
			var section = ConfigManager.GetSection<ConfigSection>(name);
			if(section == null) {
				// With throwIfNotExists false, a missing section comes back as null, so the caller
				// must check before use.
				if(throwIfNotExists)
					throw new ApplicationException("Not exists config section '" + name + "'!");
			}

			return section;
		}

		#region GetValue

		/// <summary>
		/// Each name-only getter sends the caller's default on to the cached section's GetValue.
		/// </summary>
		public static bool GetBoolean(string name, bool defaultValue = false) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		public static short GetInt16(string name, short defaultValue = 0) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		public static int GetInt32(string name, int defaultValue = 0) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		public static long GetInt64(string name, long defaultValue = 0) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		/// <summary>
		/// The default here is NaN, not the zero used by the integer getters.
		/// </summary>
		public static double GetDouble(string name, double defaultValue = Double.NaN) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		public static float GetSingle(string name, float defaultValue = Single.NaN) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		public static TimeSpan GetTimeSpan(string name, TimeSpan defaultValue) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		/// <summary>
		/// A TimeSpan of 0 ticks equals TimeSpan.Zero.
		/// </summary>
		public static TimeSpan GetTimeSpan(string name) {
			return DefaultSection.GetValue(name, new TimeSpan(0L));
		}

		public static DateTime GetDateTime(string name, DateTime defaultValue) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		/// <summary>
		/// A DateTime of 0 ticks equals DateTime.MinValue.
		/// </summary>
		public static DateTime GetDateTime(string name) {
			return DefaultSection.GetValue(name, new DateTime(0L));
		}

		public static string GetString(string name, string defaultValue = null) {
			return DefaultSection.GetValue(name, defaultValue);
		}

		/// <summary>
		/// The type argument is written out because a bare null default gives the compiler nothing
		/// to infer TValue from.
		/// </summary>
		public static string[] GetStringArray(string name) {
			return DefaultSection.GetValue<string[]>(name, null);
		}

		public static int[] GetInt32Array(string name) {
			return DefaultSection.GetValue<int[]>(name, null);
		}

		public static long[] GetInt64Array(string name) {
			return DefaultSection.GetValue<long[]>(name, null);
		}

		public static double[] GetDoubleArray(string name) {
			return DefaultSection.GetValue<double[]>(name, null);
		}

		public static string GetApplicationPath(string name, string defaultValue = null) {
			return DefaultSection.GetApplicationPath(name, defaultValue);
		}

		/// <summary>
		/// Because of [Optional], callers may omit defaultValue, and the compiler then passes
		/// default(TValue).
		/// </summary>
		public static TValue GetValue<TValue>(string xPath, string attributeName,
			[Optional] TValue defaultValue) where TValue : IComparable {
			XmlNode node = XmlUtil.GetNode(ConfigManager.RootNode, xPath, false);
			// If the node is missing, defaultValue is returned without checking any attribute.
			return node == null ? defaultValue : XmlUtil.GetValue(node, attributeName, defaultValue);
		}
		#endregion

		#region GetValue

		/// <summary>
		/// The section-name overloads pass throwIfNotExists true, so an unknown section raises
		/// ApplicationException instead of yielding the default. The parameter named section hides
		/// the static cache field.
		/// </summary>
		public static bool GetBoolean(string section, string name, bool defaultValue = false) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static short GetInt16(string section, string name, short defaultValue = 0) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static int GetInt32(string section, string name, int defaultValue = 0) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static long GetInt64(string section, string name, long defaultValue = 0) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static double GetDouble(string section, string name, double defaultValue = Double.NaN) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static float GetSingle(string section, string name, float defaultValue = Single.NaN) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static TimeSpan GetTimeSpan(string section, string name, TimeSpan defaultValue) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static TimeSpan GetTimeSpan(string section, string name) {
			return GetDefaultSection(section, true).GetValue(name, new TimeSpan(0L));
		}

		public static DateTime GetDateTime(string section, string name, DateTime defaultValue) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static DateTime GetDateTime(string section, string name) {
			return GetDefaultSection(section, true).GetValue(name, new DateTime(0L));
		}

		/// <summary>
		/// Unlike the name-only overload, defaultValue has no default here, so callers must always
		/// supply it.
		/// </summary>
		public static string GetString(string section, string name, string defaultValue) {
			return GetDefaultSection(section, true).GetValue(name, defaultValue);
		}

		public static string[] GetStringArray(string section, string name) {
			return GetDefaultSection(section, true).GetValue<string[]>(name, null);
		}

		public static int[] GetInt32Array(string section, string name) {
			return GetDefaultSection(section, true).GetValue<int[]>(name, null);
		}

		public static long[] GetInt64Array(string section, string name) {
			return GetDefaultSection(section, true).GetValue<long[]>(name, null);
		}

		/// <summary>
		/// Like the other array getters, this passes null as the default value.
		/// </summary>
		public static double[] GetDoubleArray(string section, string name) {
			return GetDefaultSection(section, true).GetValue<double[]>(name, null);
		}

		#endregion

	}
}
