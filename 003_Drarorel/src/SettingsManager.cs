/*
 * Routes setting reads and writes to storage providers grouped by provider type. RegisterProvider
 * appends providers to a per-type list. Writes go to every provider of that type, while reads use
 * the first provider, in registration order, that has the key and otherwise return the caller's
 * default. Serializable values are stored with a companion "PV"-prefixed key holding the protocol
 * version current at write time, and GetValue reads that version back before asking a provider for
 * the value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Drarorel
{
	namespace Data.Persisted
	{
		public sealed class SettingsManager : ISettingsManager
		{
			/// <summary>
			/// Keyed by the ProviderTypes value cast to byte; each list keeps providers in
			/// registration order, which sets lookup priority.
			/// </summary>
			private Collections.SyncTable<byte, List<ISettingsProvider>> providers;
			/// <summary>
			/// Only AtomicExecute locks this object; the other methods here do not take it.
			/// </summary>
			private object syncRoot;

			internal SettingsManager()
			{
				this.syncRoot = new object();
				this.providers = new Collections.SyncTable<byte, List<ISettingsProvider>>();
			}

			public int TimerIntervalMilis { get { return 10000; } }

			/// <summary>
			/// Checks provider type codes 0, 1 and 2. A type with no registered providers counts as
			/// ready, so with nothing registered the result is true.
			/// </summary>
			public bool IsReady()
			{
				for (byte providerType = 0; providerType < 3; providerType++)
				{
					List<ISettingsProvider> list = this.GetProviders(providerType, false);

					foreach (ISettingsProvider provider in list)
					{
						if (!provider.IsReady) { return false; }
					}
				}

				return true;
			}

			public void Add(ProviderTypes providerType, string section, string key, Serialization.ISerializable value)
			{
				// Writes the value to every provider of the type, then writes the current protocol
				// version under "PV" plus the key, so key "hero" also stores "PVhero".
				this.AddToProvider(providerType, section, key, value);
				this.AddToProvider(providerType, section, "PV" + key, Context.ContextContainer.CommunicatorSettings.ProtocolVersion);
			}
			public void Add(ProviderTypes providerType, string section, string key, Enum value)
			{
				this.AddToProvider(providerType, section, key, value);
			}
			public void Add(ProviderTypes providerType, string section, string key, byte value)
			{
				this.AddToProvider(providerType, section, key, value);
			}
			public void Add(ProviderTypes providerType, string section, string key, short value)
			{
				this.AddToProvider(providerType, section, key, value);
			}
			public void Add(ProviderTypes providerType, string section, string key, int value)
			{
				this.AddToProvider(providerType, section, key, value);
			}
			public void Add(ProviderTypes providerType, string section, string key, long value)
			{
				this.AddToProvider(providerType, section, key, value);
			}
			public void Add(ProviderTypes providerType, string section, string key, string value)
			{
				this.AddToProvider(providerType, section, key, value);
			}
			public void Add(ProviderTypes providerType, string section, string key, bool value)
			{
				this.AddToProvider(providerType, section, key, value);
			}
			public void Remove(ProviderTypes providerType, string section, string key)
			{
				this.RemoveFromProvider(providerType, section, key);
			}

			public bool HasValue(ProviderTypes providerType, string section, string key)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return true;
					}
				}

				return false;
			}

			public T GetValue<T>(ProviderTypes providerType, string section, string key, T defaultValue) where T : Serialization.ISerializable, new()
			{
				// Reads the stored "PV" version, defaulting to the current protocol version when
				// none was saved, and passes it to the first provider that holds the key.
				int version = this.GetInt32(providerType, section, "PV" + key, Context.ContextContainer.CommunicatorSettings.ProtocolVersion);
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return p.GetValue<T>(version, section, key, defaultValue);
					}
				}

				return defaultValue;
			}
			public T GetEnum<T>(ProviderTypes providerType, string section, string key, T defaultValue)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						// Unlike the other getters, this passes no default to the provider;
						// defaultValue is only returned when no provider has the key.
						return p.GetEnum<T>(section, key);
					}
				}

				return defaultValue;
			}
			public byte GetByte(ProviderTypes providerType, string section, string key, byte defaultValue)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return p.GetByte(section, key, defaultValue);
					}
				}

				return defaultValue;
			}
			public short GetInt16(ProviderTypes providerType, string section, string key, short defaultValue)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return p.GetInt16(section, key, defaultValue);
					}
				}

				return defaultValue;
			}
			/// <summary>
			/// GetValue also uses this method to read the "PV" companion key.
			/// </summary>
			public int GetInt32(ProviderTypes providerType, string section, string key, int defaultValue)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return p.GetInt32(section, key, defaultValue);
					}
				}

				return defaultValue;
			}
			public long GetInt64(ProviderTypes providerType, string section, string key, long defaultValue)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return p.GetInt64(section, key, defaultValue);
					}
				}

				return defaultValue;
			}
			public string GetString(ProviderTypes providerType, string section, string key, string defaultValue)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return p.GetString(section, key, defaultValue);
					}
				}

				return defaultValue;
			}
			public bool GetBoolean(ProviderTypes providerType, string section, string key, bool defaultValue)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider p in list)
				{
					if (p.HasKey(section, key))
					{
						return p.GetBoolean(section, key, defaultValue);
					}
				}

				return defaultValue;
			}

			public void OnTimer()
			{
			}

			/// <summary>
			/// Runs the action while holding syncRoot, so two AtomicExecute calls never overlap;
			/// the lock is released even if the action throws.
			/// </summary>
			public void AtomicExecute(Action action)
			{
				lock (this.syncRoot) { action(); }
			}

			private void ProviderReady()
			{
			}

			/// <summary>
			/// Providers of one type accumulate, so registering the same provider twice adds it
			/// twice and it then receives each write twice.
			/// </summary>
			public void RegisterProvider(ProviderTypes providerType, ISettingsProvider provider)
			{
				List<ISettingsProvider> list;

				if (!this.providers.TryGetValue((byte)providerType, out list))
				{
					this.providers.Add((byte)providerType, list = new List<ISettingsProvider>());
				}

				list.Add(provider);
			}

			/// <summary>
			/// Clears every provider of the given type and leaves other types untouched.
			/// </summary>
			public void Clear(ProviderTypes providerType)
			{
				List<ISettingsProvider> list = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider provider in list)
				{
					provider.Clear();
				}
			}

			/// <summary>
			/// Returns a new empty list when no provider of the type is registered, so callers can
			/// iterate without null checks; that list is not stored.
			/// </summary>
			private List<ISettingsProvider> GetProviders(byte providerType, bool checkAny = true)
			{
				List<ISettingsProvider> list = this.providers.GetValue(providerType) ?? new List<ISettingsProvider>();

				return list;
			}

			private void AddToProvider(ProviderTypes providerType, string section, string key, object value)
			{
				var providers = this.GetProviders((byte)providerType, false);

				foreach (ISettingsProvider provider in providers)
				{
					provider.Add(section, key, value);
				}
			}
			private void RemoveFromProvider(ProviderTypes providerType, string section, string key)
			{
				// Like writes, removal reaches every provider of the type.
				var providers = this.GetProviders((byte)providerType);

				foreach (ISettingsProvider provider in providers)
				{
					provider.Remove(section, key);
				}
			}
		}
	}
}
