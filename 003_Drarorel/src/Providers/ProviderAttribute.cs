/*
 * Marks a class as a provider and carries the settings used to set it up. These are whether it is
 * mandatory, the settings section and key, a forced initialization mode and an optional list of
 * platforms. Every constructor funnels into the five-argument one, which fills in false for
 * mandatory and null for the platform list when they are omitted. Nothing changes after
 * construction, since the properties only have getters.
 */
namespace Drarorel.Providers
{
    using Drarorel.Principal;
    using System;

    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class ProviderAttribute : Attribute
    {
        private bool mandatory;
        private bool isDefault;
        private String settingsSection;
        private String settingsKey;
        private ProviderForceInitializationType forceInitializationType;
        /// <summary>
        /// Stays null unless a platform array is passed; the getter hands back that same array
        /// instance.
        /// </summary>
        private PlatformType[] specificForPlatforms;

        /// <summary>
        /// For example, [Provider("net", "url")] yields Mandatory false, SpecificForPlatforms null
        /// and ForceInitializationType None.
        /// </summary>
        public ProviderAttribute(String settingsSection, String settingsKey, ProviderForceInitializationType forceInitializationType = ProviderForceInitializationType.None)
            : this(false, settingsSection, settingsKey, null, forceInitializationType)
        {
        }

        public ProviderAttribute(String settingsSection, String settingsKey, PlatformType[] specificForPlatforms, ProviderForceInitializationType forceInitializationType = ProviderForceInitializationType.None)
            : this(false, settingsSection, settingsKey, specificForPlatforms, forceInitializationType)
        {
        }

        public ProviderAttribute(Boolean mandatory, String settingsSection, String settingsKey, ProviderForceInitializationType forceInitializationType = ProviderForceInitializationType.None)
            : this(mandatory, settingsSection, settingsKey, null, forceInitializationType)
        {
        }

        /// <summary>
        /// Stores each argument as given, without checking for null section or key strings.
        /// </summary>
        public ProviderAttribute(Boolean mandatory, String settingsSection, String settingsKey, PlatformType[] specificForPlatforms, ProviderForceInitializationType forceInitializationType = ProviderForceInitializationType.None)
        {
            this.mandatory = mandatory;
            this.settingsSection = settingsSection;
            this.settingsKey = settingsKey;
            this.specificForPlatforms = specificForPlatforms;
            this.forceInitializationType = forceInitializationType;
        }

        public bool Mandatory { get { return this.mandatory; } }
        public String SettingsSection { get { return this.settingsSection; } }
        public String SettingsKey { get { return this.settingsKey; } }
        public ProviderForceInitializationType ForceInitializationType { get { return this.forceInitializationType; } }
        public PlatformType[] SpecificForPlatforms { get { return this.specificForPlatforms; } }
    }
}
