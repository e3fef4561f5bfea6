/*
 * Keeps one support provider per concrete type, marks a default one, and pushes a shared metadata
 * dictionary to every registered provider.
 */
using System;
using System.Collections.Generic;
using Drarorel.ClientSDK.Support.Providers;
using Drarorel.ClientSDK.Core;
using Drarorel.Diagnostics;

namespace Drarorel.ClientSDK.Support
{
    public class SupportManager : Singleton<SupportManager>
    {
        public static string TAG = "SupportManager";
        private Dictionary<Type, BaseSupportProvider> providers = new Dictionary<Type, BaseSupportProvider>();
        public BaseSupportProvider DefaultProvider { get; private set; }

        protected Dictionary<string, object> metadata = new Dictionary<string, object>();

        public void AddProvider(BaseSupportProvider instance, bool isDefaultProvider = true)
        {
            // Keyed by runtime type, so adding a second provider of the same type throws from
            // Dictionary.Add before any later step.
            providers.Add(instance.GetType(), instance);

            // The flag defaults to true, so each added provider becomes the default unless false
            // is passed; the last one added wins.
            if (isDefaultProvider)
            {
                DefaultProvider = instance;
            }

            // A provider that is already initialized is registered but not initialized again.
            if (!IsInitialized(instance))
            {
                Logger.WriteDebug(TAG, "Adding and initializing provider " + instance.GetType());
                instance.Initialize();
            }
        }

        public bool IsInitialized()
        {
            return IsInitialized(DefaultProvider);
        }

        public bool IsInitialized(BaseSupportProvider provider)
        {
            // A null provider, such as when no default has been set yet, counts as not
            // initialized.
            if (provider == null)
            {
                return false;
            }

            return provider.IsInitialized;
        }

        public void AddMetadata(string name, object data)
        {
            // Setting a name again replaces its value; each provider then receives the whole
            // dictionary, not just this entry.
            metadata[name] = data;

            foreach (var entry in providers)
            {
                entry.Value.UpdateMetadata(metadata);
            }
        }

        private T GetProvider<T>() where T : BaseSupportProvider
        {
            return (T)GetProvider(typeof(T));
        }

        /// <summary>
        /// Returns null when no provider of exactly that type was added; the generic overload then
        /// casts that null to T.
        /// </summary>
        private BaseSupportProvider GetProvider(Type type)
        {
            BaseSupportProvider provider = null;
            providers.TryGetValue(type, out provider);
            return provider;
        }
    }
}
