/*
 * Keeps a list of providers of one type, ordered by an integer priority recorded per concrete
 * provider type, and exposes the list through Providers. The constructor subscribes to the static
 * ProviderManager.OnProvidersRegistered event, and Destroy removes that subscription.
 */
namespace Drarorel.SDK.Providers
{
    using Drarorel.Multiplayer.Providers;
    using Drarorel.Providers;
    using System;
    using System.Collections.Generic;

    public class MultiProvider<T> : IComparer<T> where T: ProviderBase<ProviderSettings>
    {
        private readonly T multiProvider;
        /// <summary>
        /// Keyed by concrete type, so every instance of the same class shares one priority.
        /// </summary>
        private readonly Dictionary<Type, int> priorities = new Dictionary<Type, int>();
        private readonly List<T> providers = new List<T>();
        private bool providersActivated;

        public MultiProvider(T multiProvider)
        {
            this.multiProvider = multiProvider;
            ProviderManager.OnProvidersRegistered += new Action(this.HandleOnProvidersRegistered);
        }

        public void ActivateProviders()
        {
        }

        /// <summary>
        /// The list is re-sorted at once. Ascending order means that with A=1 and B=5, A comes
        /// before B.
        /// </summary>
        public void ChangePriority(T provider, int priority)
        {
            this.priorities[provider.GetType()] = priority;
            this.providers.Sort(this);
        }

        /// <summary>
        /// Every type that is compared must already have an entry in priorities, or the dictionary
        /// lookup throws.
        /// </summary>
        public int Compare(T x, T y)
        {
            return this.priorities[x.GetType()].CompareTo(this.priorities[y.GetType()]);
        }

        /// <summary>
        /// Call this when the instance is no longer used; until then the static event keeps a
        /// reference to it. A new delegate to the same method unsubscribes because delegates
        /// compare equal by target and method.
        /// </summary>
        public void Destroy()
        {
            ProviderManager.OnProvidersRegistered -= new Action(this.HandleOnProvidersRegistered);
        }

        /// <summary>
        /// The owning provider is never removed from the list.
        /// </summary>
        private void HandleOnProviderDeinitialized(IProvider provider)
        {
            T typedProvider = provider as T;
            if ((typedProvider != null) && (typedProvider != this.multiProvider))
            {
                this.providers.Remove(typedProvider);
                this.providers.Sort(this);
            }
        }

        private void HandleOnProviderInitialized(IProvider provider, bool success)
        {
            T typedProvider = provider as T;
            if (((typedProvider != null) && (typedProvider != this.multiProvider)) && success)
            {
                this.providersActivated = false;
            }
        }

        private void HandleOnProvidersRegistered()
        {
            this.providersActivated = false;
        }

        /// <summary>
        /// ActivateProviders runs before each read, and the live list is returned, not a copy.
        /// </summary>
        public List<T> Providers
        {
            get
            {
                this.ActivateProviders();
                return this.providers;
            }
        }
    }
}
