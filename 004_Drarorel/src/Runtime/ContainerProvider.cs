/*
 * Static registry of the runtime's locator containers keyed by type, with shortcut properties that
 * cast the instance, service, event and provider locators to their concrete classes.
 * ApplicationMain.Create fills it.
 */
namespace Drarorel.Runtime
{
    using System;

    using Drarorel.Collections;
    using Drarorel.Runtime.Events;
    using Drarorel.Runtime.Models;
    using Drarorel.Runtime.Services;
    using Drarorel.Serialization;

    #region ContainerProvider<T>
    public static class ContainerProvider
    {
        private static readonly SyncTable<Type, Models.IContainer> containers = new SyncTable<Type, Models.IContainer>();

        #region Properties
        public static Instances.InstanceLocator Instance
        { get { return Get<IInstanceLocator>() as Instances.InstanceLocator; } }

        public static ServiceLocator Service
        { get { return Get<IServiceLocator>() as ServiceLocator; } }

        public static EventLocator Event
        { get { return Get<IEventLocator>() as EventLocator; } }
        #endregion

        #region Methods
        public static T Register<T>(T instance)
            where T : class, Models.IContainer
        {
            // Keyed by the type argument, not the instance's runtime type, so callers pass the
            // interface, as Register<IInstanceLocator> does.
            containers.Add(typeof(T), instance);
            return instance;
        }

        public static T Get<T>(bool throwMode = true)
            where T : class, Models.IContainer
        {
            Models.IContainer container;

            // The as-cast yields null if the stored container is not a T; a missing key throws
            // ApplicationException unless throwMode is false, in which case the result is null.
            if (containers.TryGetValue(typeof(T), out container))
                return container as T;

            if (throwMode)
                throw new ApplicationException(string.Format("Unresolvable type of '{0}'!", typeof(T).FullName));

            return null;
        }

        internal static Providers.ProviderInstanceLocator Providers
        { get { return Get<Providers.IProviderInstanceLocator>() as Providers.ProviderInstanceLocator; } }
        #endregion
    }
    #endregion
}
