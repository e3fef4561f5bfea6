/*
 * Stores crash-reporting providers keyed by their concrete runtime type and remembers one as the
 * default. Each provider is initialized when it is added, unless it already reports itself
 * initialized. IsInitialized() with no argument reports the default provider's state, and returns
 * false when no default has been set.
 */
using System;
using System.Collections.Generic;
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Crasher.Providers;
using Drarorel.Diagnostics;
using UnityEngine;

namespace Drarorel.ClientSDK.Crasher
{
    internal class NamespaceDoc { } //for Doxygen

    public class CrashManager : Singleton<CrashManager>
    {
        public static string TAG = "CrashManager";

        private Dictionary<Type, IProvider> providers = new Dictionary<Type, IProvider>();
        private IProvider defaultProvider;


        public void AddProvider(IProvider instance, bool isDefaultProvider = true)
        {
            // Dictionary.Add throws on a second provider of the same concrete type. That happens
            // before the default is changed or Initialize runs.
            providers.Add(instance.GetType(), instance);

            if (isDefaultProvider) {
                // isDefaultProvider defaults to true, so each add replaces the default unless
                // false is passed.
                defaultProvider = instance;
            }

            if (!IsInitialized(instance)) {
                Logger.WriteDebug(TAG, "Adding and initializing provider " + instance.GetType());
                instance.Initialize();
            }
        }

        public bool IsInitialized()
        {
            return IsInitialized(defaultProvider);
        }

        public bool IsInitialized(IProvider provider)
        {
            return provider != null ? provider.IsInitialized : false;
        }

        T GetProvider<T>() where T : IProvider
        {
            // Lookup uses the exact type as the key, so asking for a base or interface type finds
            // nothing.
            return (T)GetProvider(typeof(T));
        }

        IProvider GetProvider(Type type)
        {
            IProvider provider = null;
            providers.TryGetValue(type, out provider);
            return provider;
        }
    }
}
