/*
 * Registry mapping types to ProviderLocatorContext objects that own provider instances.
 * RegisterAll files one context under its interface, alias and provider types, so a lookup by any
 * of them reaches the same context; Register files it under a single type. Get, TryGet and
 * HasInstance look up the requested type, while Release and Remove look up the instance's runtime
 * type. GetInstancesOf and Destroy walk every key but handle a context filed under several types
 * only once, and Destroy empties the registry at the end.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Principal;
using Drarorel.Providers;
using Drarorel.Runtime.Instances;
using Drarorel.Runtime.Models;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Providers {
    public class ProviderInstanceLocator : Container, ILocator, IInstanceLocator, IProviderInstanceLocator {
        protected readonly SyncTable<Type, ProviderLocatorContext> components;

        public ProviderInstanceLocator()
            : base() {
            this.components = new SyncTable<Type, ProviderLocatorContext>();
        }

        ReadOnlyCollection<ProviderLocatorContext> IProviderInstanceLocator.Components { get { return this.components.Values; } }

        internal Collection<UnknownItem> GetState() {
            // One entry per key, so a context filed under three types appears three times, once
            // under each type's name.
            var collection = new Collection<UnknownItem>(this.components.Keys.Count);
            foreach (Type type in this.components.Keys) {
                collection.Add(new UnknownItem(type.Name, this.components.GetValue(type).GetState()));
            }
            // Ordinal sorting compares character codes, so 'Zeta' sorts before 'alpha'.
            collection.Sort((a, b) => {
                return string.CompareOrdinal(a.Name, b.Name);
            });
            return collection;
        }

        #region Registration
        public ProviderLocatorContext Register(Type type, ProviderLocatorContext context) {
			this.components.Add(type, context);
			return context;
		}
        
        public ProviderLocatorContext RegisterAll(ProviderLocatorContext context) {
			// Null or empty type lists are skipped; keys are added in the order interfaces,
			// aliases, then providerType.
			if (CollectionUtil.IsNotNullOrEmpty(context.interfaceTypes)) {
                foreach (Type type in context.interfaceTypes) {
					this.components.Add(type, context);
				}
			}
			if (CollectionUtil.IsNotNullOrEmpty(context.aliasTypes)) {
                foreach (Type type in context.aliasTypes) {
					this.components.Add(type, context);
				}
			}
			if (context.providerType != null) {
				this.components.Add(context.providerType, context);
			}
			return context;
		}

        public ProviderLocatorContext Register(Type type, Func<IProvider> creator) {
			// Shortcut for a single type: a Singleton-mode context with no resetter.
			var context = new ProviderLocatorContext(LocatorMode.Singleton, creator, null);
			return this.Register(type, context);
		}

        public object Get(Type type) {
            ProviderLocatorContext context;

            if (!this.components.TryGetValue(type, out context)) {
                throw new ArgumentException(string.Format("Unregistered type of '{0}'", type.FullName));
            }

            return context.GetInstance();
        }

        public object TryGet(Type type) {
            ProviderLocatorContext context;

            return this.components.TryGetValue(type, out context) ? context.GetInstance() : null;
        }

        public T Get<T>() {
            // Throws ArgumentException for an unregistered type and InvalidCastException if the
            // instance is not a T.
            return (T)this.Get(typeof(T));
        }

        public T TryGet<T>() {
            ProviderLocatorContext context;

            // Unregistered types give default(T), null for reference types, instead of throwing.
            return this.components.TryGetValue(typeof(T), out context) ? (T)context.GetInstance() : default(T);
        }

        public void Release<T>(T instance) {
            ProviderLocatorContext context;
            // Keyed by runtime type, so an instance registered only under an interface or alias is
            // not found and ApplicationException is thrown; a null instance throws
            // NullReferenceException here.
            Type instanceType = instance.GetType();

            if (!this.components.TryGetValue(instanceType, out context)) {
                throw new ApplicationException(string.Format("Unregistered type '{0}' cannot release!", instanceType.FullName));
            }

            context.Release(instance);
        }

        public void Remove<T>(T instance) {
            ProviderLocatorContext context;
            Type instanceType = instance.GetType();

            if (!this.components.TryGetValue(instanceType, out context)) {
                throw new ApplicationException(string.Format("Unregistered type '{0}' cannot remove!", instanceType.FullName));
            }

            context.Remove(instance);
        }

        public void Unregister(Type type) {
            // Removes just this key; any other keys filed for the same context still resolve to
            // it.
            this.components.Remove(type);
        }
        #endregion

        public bool HasInstance (Type type)
        {
			ProviderLocatorContext context;
            // False for unregistered types as well as for contexts that hold no instance.
            return this.components.TryGetValue(type, out context) && context.HasInstance();
        }

        public Collection<T> GetInstancesOf<T> () {
            var result = new Collection<T>();
            var type = typeof(T);
            var seen = new HashSet<ProviderLocatorContext>();
            // Example: a context filed under IFoo and FooProvider, where FooProvider implements
            // IFoo, matches T = IFoo through both keys yet yields one instance.
            foreach (var component in this.components) {
                // IsAssignableFrom matches the type T itself, derived classes and implementing types;
                // a context filed under several matching types is added once.
                if (!type.IsAssignableFrom(component.Key) || !seen.Add(component.Value)) continue;
                result.Add((T)component.Value.GetInstance());
            }
            return result;
        }

        #region Destroy
        /// <summary>
        /// Shuts down only providers that were created: DeInit first, then Destroy. A context filed
        /// under several types is shut down only once.
        /// </summary>
        public void Destroy() {
            IProvider provider;
            var contexts = this.components.Values;
            var seen = new HashSet<ProviderLocatorContext>();
            for (int i = 0; i < contexts.Count; i++) {
                if (!seen.Add(contexts[i])) continue;
                if (contexts[i].HasInstance()) {
                    // The as-cast skips, without error, any instance that is not an IProvider.
                    provider = contexts[i].GetInstance() as IProvider;
                    if (provider != null) {
                        provider.DeInit();
                        provider.Destroy();
                    }
                }
            }
            // After this, Get throws ArgumentException for every type until types are registered
            // again.
            this.components.Clear();
        }
        #endregion
    }
}
