/*
 * Keeps the protocol version the process uses, chosen from a fixed list of supported versions. The
 * static constructor takes the last list entry as the default, applies the configured version, and
 * registers OnChanged to run again when configuration changes. A supported configured version
 * locks the current one, so SetVersion cannot override it.
 */
using System;

using Drarorel.Diagnostics;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Drarorel.Net;

namespace Drarorel.Multiplayer
{
    public sealed class VersionInfo : IVersionInfo
    {
        private static readonly int[] versions;
        private static int currentVersion;
        private static int configVersion;

        public const int V040000 = 40000;
        public const int V040010 = 40010;
        public const int V040011 = 40011;
        public const int V040100 = 40100;
        public const int V040200 = 40200;
        public const int V040300 = 40300;
        public const int V040400 = 40400;
        public const int V040500 = 40500;

        static VersionInfo()
        {
            // The list is not sorted, so its last element, V040011 (40011), becomes the default
            // rather than the highest value, V040500.
            versions = new[] {V040100, V040200, V040300, V040400, V040500, V040000, V040011};
            currentVersion = 0;
            configVersion = -1;
            OnChanged();
            ConfigUtil.AddListener(OnChanged);
        }

        private static void OnChanged()
        {
            if (currentVersion <= 0) currentVersion = versions[(versions.Length - 1)];
            var configValue = ConfigUtil.GetValue<int>("//drarorel", "version");
            // Only a change in the configured value is acted on. An unsupported value is still
            // stored in configVersion, so it is logged once and currentVersion stays as it was. A
            // value of 0 or less also leaves currentVersion unchanged.
            if (configVersion != configValue)
            {
                configVersion = configValue;
                if (configVersion > 0)
                {
                    if (Array.IndexOf(versions, configVersion) == -1)
                    {
                        Logger.WriteWarning("VersionInfo.Selector", string.Format("Configured version '{0}' doesn't supported! (See config.xml)", configVersion));
                        return;
                    }
                    currentVersion = configVersion;
                }
            }
        }

        public static int GetVersion()
        {
            return currentVersion;
        }
        public static bool SetVersion(int value)
        {
            if(value < 0 || Array.IndexOf(versions, value) == -1)
            {
                Logger.WriteWarning("VersionInfo.Selector", string.Format("Required version '{0}' doesn't supported!", value));
                return false;
            }
            // For example, with a configured 40400, currentVersion is 40400, so SetVersion(40300)
            // returns false.
            if (currentVersion == configVersion && configVersion > 0) 
                return false; //locked by configuration
            currentVersion = value;
            return true;
        }

        public int[] GetVersions()
        {
            return versions;
        }
        public int GetCurrentVersion()
        {
            return VersionInfo.GetVersion();
        }
    }
}
