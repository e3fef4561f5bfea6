/*
 * Turns a settings table and a set of discovered provider implementations into the providers to
 * register for each section. Parse indexes the table by "section::implementation" keys. Add then
 * files each implementation under its section and copies its enable, build and local settings from
 * that index. Evaluate finally asks each section for its registrations and logs why providers were
 * left out. The calls must come in that order: Add looks up settings parsed earlier, and
 * SectionRegistrations stays null until Evaluate runs. Within a section, ordinary implementations
 * are chosen first, and default implementations only fill types that no other entry covers.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Providers;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Principal;
using Drarorel.Runtime;
using Drarorel.Runtime.Models;
using Drarorel.Utilities;

namespace Drarorel.Providers
{
	internal class ProvidersSetup
	{
		private ProviderManager.ProvidersSettingsType type;
		private bool isApplicationPlaying;
		private PlatformType platformType;
		/// <summary>
		/// Set only by Parse, and only for a non-empty table; its emptiness also tells
		/// GetProviderSettings whether settingsTable exists.
		/// </summary>
		private CustomTable table;
		/// <summary>
		/// Flat index from "section::implementation" to that implementation's settings table.
		/// </summary>
		private SyncTable<string, CustomTable> settingsTable;
		private SyncTable<string, HashSet<string>> sectionProvidersTable;

		/// <summary>
		/// Filled by Add, one entry per section key; created by the private constructor, which both
		/// public paths run, so it is never null.
		/// </summary>
		private SyncTable<string, ProviderSectionSettings> sectionProviders;
		/// <summary>
		/// Null until Evaluate, which replaces it on each call.
		/// </summary>
		private SyncTable<string, ProvidersRegistrations> sectionRegistrations;

		private ProvidersSetup()
		{
			sectionProviders = new SyncTable<string, ProviderSectionSettings>();
		}

		public ProvidersSetup(ProviderManager.ProvidersSettingsType type, bool isApplicationPlaying, PlatformType platformType) : this()
		{
			this.type = type;
			this.isApplicationPlaying = isApplicationPlaying;
			this.platformType = platformType;
		}

		private const string keyEnableInRuntime = "enableInRuntime";
		private const string keyIncludeInBuild = "includeInBuild";
		private const string keyProviderSettings = "settings";

		public static ProvidersSetup Parse(CustomTable table, ProviderManager.ProvidersSettingsType type, bool isApplicationPlaying, PlatformType platformType)
		{
			ProvidersSetup setup = new ProvidersSetup(type, isApplicationPlaying, platformType);
			// An empty table still gives a usable setup; later lookups then return null, and Add
			// falls back to empty settings.
			if (CustomTable.IsNullOrEmpty(table))
				return setup;

			setup.settingsTable = new SyncTable<string, CustomTable>();
			setup.sectionProvidersTable = new SyncTable<string, HashSet<string>>();

			foreach (KeyValuePair<string, object> sectionLoop in table)
			{
				CustomTable section = table.GetTable(sectionLoop.Key);

				if (CustomTable.IsNotNullOrEmpty(section))
				{
					if (!setup.sectionProvidersTable.TryGetValue(sectionLoop.Key, out var sectionHashSet))
						setup.sectionProvidersTable.Add(sectionLoop.Key, sectionHashSet = new HashSet<string>());

					foreach (KeyValuePair<string, object> sectionRow in section)
					{
						sectionHashSet.Add(sectionLoop.Key);

						// For a table {Store: {Foo: {...}}} this adds the key "Store::Foo"
						// pointing at Foo's table, which is the same key Add builds from an
						// implementation's two settings keys.
						setup.settingsTable.Add($"{sectionLoop.Key}::{sectionRow.Key}", section.GetTable(sectionRow.Key));
					}
				}
			}

			setup.table = table;

			return setup;
		}

		public SyncTable<string, ProvidersRegistrations> SectionRegistrations => sectionRegistrations;

		public SyncTable<string, ProviderSectionSettings> SectionProviders => sectionProviders;

		public bool IsApplicationPlaying => isApplicationPlaying;

		public PlatformType PlatformType => platformType;

		public CustomTable Table => table;

		public void Evaluate()
		{
			ReadOnlyCollection<string> sections = sectionProviders.Keys;

			sectionRegistrations = new SyncTable<string, ProvidersRegistrations>();

			// One pooled log collects the messages of every section and is written once at the
			// end.
			using (var builder = InstanceProvider.Get<TextBuilder>())
			{
				try
				{
					int lengthBefore;
					for (int i = 0; i < sections.Count; i++)
					{
						lengthBefore = builder.Length;

						sectionRegistrations.Add(sections[i], sectionProviders[sections[i]].GetRegistrations(isApplicationPlaying, type, platformType, builder));

						// A line break separates one section's messages from the next section's,
						// and is skipped when the section logged nothing.
						if (builder.Length > lengthBefore)
							builder.AppendLine();
					}
				}
				finally
				{
					// Placed in finally, so messages gathered before a failing section are still
					// logged.
					Logger.WriteDebug("ProvidersSetup.GetRegistrations", builder.ToString());
				}
			}
		}

		public void Add(ProviderImplementationSettings initData)
		{
			if (initData == null)
				return;

			if (!sectionProviders.TryGetValue(initData.settingsKey_providerSection, out ProviderSectionSettings providerSectionSettings))
				sectionProviders.Add(initData.settingsKey_providerSection, providerSectionSettings = new ProviderSectionSettings());

			// Settings missing from the index fall back to CustomTable.Empty, so the reads below
			// run on an empty table instead of null.
			var cachedSettings = GetProviderSettings($"{initData.settingsKey_providerSection}::{initData.settingsKey_providerImplementation}") ?? CustomTable.Empty;
			initData.enableInRuntime = cachedSettings.GetBoolean(keyEnableInRuntime);
			initData.includeInBuild = cachedSettings.GetBoolean(keyIncludeInBuild);
			initData.localSettings = cachedSettings.GetTable(keyProviderSettings);

			// Any implementation that names a defaultForType becomes the section default, so when
			// there are several, the last one added wins.
			if (initData.defaultForType != null)
				providerSectionSettings.sectionDefaultProviderType = initData.providerType;

			providerSectionSettings.implementations.Add(initData);
		}

		private CustomTable GetProviderSettings(string key)
		{
			// The table check also covers settingsTable, which Parse creates only when the table
			// is non-empty.
			if (CustomTable.IsNullOrEmpty(table) || StringUtil.IsNullOrEmpty(key))
				return null;

			return settingsTable.GetValue(key);
		}

		internal class ProviderSectionSettings
		{
			public Type sectionDefaultProviderType;
			public Collection<ProviderImplementationSettings> implementations;

			public ProviderSectionSettings()
			{
				implementations = new Collection<ProviderImplementationSettings>();
			}

			/// <summary>
			/// Builds the registrations for one section in two passes over implementations, keeping
			/// their order; reasons for leaving a provider out are written to log.
			/// </summary>
			internal ProvidersRegistrations GetRegistrations(bool isApplicationPlaying, ProviderManager.ProvidersSettingsType providersSettingsType, PlatformType platformType, TextBuilder log)
			{
				var registrations = new ProvidersRegistrations();

				if (CollectionUtil.IsNotNullOrEmpty(implementations))
				{
					for (int i = 0; i < implementations.Count; i++)
					{
						// An implementation limited to certain platforms is dropped when the
						// current platform is not among them; a null or empty platform list means
						// no limit.
						if (CollectionUtil.IsNotNullOrEmpty(implementations[i].providerSpecificPlatforms) && !implementations[i].providerSpecificPlatforms.Contains(platformType))
						{
							log.Append("Provider ").Append(implementations[i].providerType.Name).Append(" ignored for platform ").Append(platformType).Append(" due to platform attribute constrain.");
							log.AppendLine();
							continue;
						}

						// Default implementations wait for the second pass, so ordinary ones take
						// priority.
						if (implementations[i].defaultForType != null)
							continue;

						// Runtime mode checks IsRuntimeEnabled and logs each reject; Build mode
						// checks IsBuildEnabled and drops rejects without a message; any other
						// settings type adds nothing.
						if (providersSettingsType == ProviderManager.ProvidersSettingsType.Runtime)
						{
							if (implementations[i].IsRuntimeEnabled(isApplicationPlaying))
								registrations.Add(implementations[i]);
							else
							{
								log.Append("Disabled provider ").Append(implementations[i].providerType.Name).Append(" ignored.");
								log.AppendLine();
							}
						}
						else if (providersSettingsType == ProviderManager.ProvidersSettingsType.Build && implementations[i].IsBuildEnabled())
							registrations.Add(implementations[i]);
					}

					// Second pass: each default is registered only if no registered entry has its
					// defaultForType as its type or alias, and defaults skip the runtime and build
					// checks.
					for (int i = 0; i < implementations.Count; i++)
					{
						if (CollectionUtil.IsNotNullOrEmpty(implementations[i].providerSpecificPlatforms) && !implementations[i].providerSpecificPlatforms.Contains(platformType))
							continue;

						if (implementations[i].defaultForType != null)
						{
							if (!registrations.ContainsProviderType(implementations[i].defaultForType))
							{
								// Recording the served type as an alias lets later defaults for
								// the same type find it, so the first default in order wins; the
								// alias stays on the implementation object after this call.
								implementations[i].aliasTypes.Add(implementations[i].defaultForType);
								registrations.Add(implementations[i]);
							}
							else
							{
								log.Append("Default provider ").Append(implementations[i].providerType.Name).Append(" not used (Default for ").Append(implementations[i].defaultForType.Name).Append(").");
								log.AppendLine();
							}
						}
					}
				}

				return registrations;
			}
		}

		internal class ProviderImplementationSettings
		{
			private const string SdkNamespace = "Drarorel.ClientSDK";

			public bool hasProviderAttribute;
			public Type providerType;
			public Type defaultForType;

			public Collection<Type> aliasTypes;
			public Collection<Type> providerInterfaceTypes;
			public Collection<PlatformType> providerSpecificPlatforms;

			public string settingsKey_providerSection;
			public string settingsKey_providerImplementation;
			public ProviderForceInitializationType forceInitType;
			public bool mandatory;
			public bool editor;
			public CustomTable localSettings;

			public bool enableInRuntime;
			public bool includeInBuild;

			private IProvider instance;
			private ProviderLocatorContext context;

			/// <summary>
			/// Creates all three collections, so instances made through the public constructor
			/// never start with null lists.
			/// </summary>
			private ProviderImplementationSettings()
			{
				aliasTypes = new Collection<Type>();
				providerInterfaceTypes = new Collection<Type>();
				providerSpecificPlatforms = new Collection<PlatformType>();
			}

			/// <summary>
			/// providerType must not be null, because DetectSettingsKeys reads its Namespace and
			/// Name right away.
			/// </summary>
			public ProviderImplementationSettings(Type providerType) : this()
			{
				this.providerType = providerType;
				DetectSettingsKeys();
			}

			internal IProvider Instance
			{
				get => instance;
				set => instance = value;
			}

			internal ProviderLocatorContext Context
			{
				get => context;
				set => context = value;
			}

			public bool IsRuntimeEnabled(bool isApplicationPlaying)
			{
				// Requires a playing application or an editor provider, and then either mandatory
				// or both enableInRuntime and includeInBuild; for example, a playing,
				// non-mandatory provider that is enabled but not included gives false.
				return (isApplicationPlaying || editor) && (mandatory || (enableInRuntime && includeInBuild));
			}

			public bool IsBuildEnabled()
			{
				// A mandatory provider is built regardless of includeInBuild.
				return mandatory || includeInBuild;
			}

			/// <summary>
			/// Fills only the keys that are still empty. The section key is the first namespace
			/// segment after the SDK namespace. For example, "Drarorel.ClientSDK.Store.Google" gives
			/// "Store". The implementation key defaults to the type name.
			/// </summary>
			public void DetectSettingsKeys()
			{
				// The length check requires at least one character after the separating dot, so
				// the namespace "Drarorel.ClientSDK" alone leaves the section key empty.
				if (StringUtil.IsNullOrEmpty(settingsKey_providerSection) && providerType.Namespace != null && providerType.Namespace.Length > SdkNamespace.Length + 1 && providerType.Namespace.StartsWith(SdkNamespace))
				{
					// Splitting with a count of 2 keeps only the first segment:
					// "Drarorel.ClientSDK.Store.A.B" yields "Store", with "A.B" left in the unused
					// second element.
					string[] namespaceSections = providerType.Namespace.Substring(SdkNamespace.Length + 1).Split(new[] { '.' }, 2);
					settingsKey_providerSection = namespaceSections[0];
				}

				if (StringUtil.IsNullOrEmpty(settingsKey_providerImplementation))
					settingsKey_providerImplementation = providerType.Name;
			}
		}
	}
}
