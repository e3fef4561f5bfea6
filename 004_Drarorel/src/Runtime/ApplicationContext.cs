/*
 * Collects the application's startup configuration: service contexts keyed by type, instance
 * registrations forwarded to the container's instance locator, event handlers forwarded to the
 * event locator, buffer capacities, scheduler and timer intervals, settings providers and plugins.
 * ApplicationMain.Start later reads the intervals and capacities from it and resolves version info
 * through it. Its constructor pulls both locators from ContainerProvider, so the container must
 * already be set up, as ApplicationMain.Create does; a missing instance locator makes the
 * constructor throw, while a missing event locator leaves that field null.
 */
namespace Drarorel.Runtime
{
    using System;
    using System.Collections.Generic;

    using Drarorel.Collections;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Net;
    using Drarorel.Runtime.Events;
    using Drarorel.Runtime.Models;
    using Drarorel.Runtime.Services;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    #region CapactitySettings
    /// <summary>
    /// Default and reusable-maximum capacities for one type; Type is filled in by SetCapacity, and
    /// Start applies only entries for BinaryStream and TextBuilder.
    /// </summary>
    public sealed class CapactitySettings
    {
        internal Type Type;
        internal int Default;
        internal int MaxReusable;

        public CapactitySettings(int defaultCapacity, int maxReusableCapacity)
        {
            Default = defaultCapacity;
            MaxReusable = maxReusableCapacity;
        }
    }
    #endregion

    #region ApplicationContext
    public class ApplicationContext : Container
    {
        /// <summary>
        /// Maps the type argument used at registration to that service's locator context.
        /// </summary>
        private readonly SyncTable<Type, IServiceContext> serviceLocator;
        private readonly Instances.InstanceLocator instanceLocator;
        private readonly EventLocator eventLocator;
        /// <summary>
        /// Start copies SchedulerInterval to the scheduler default; an AppTimerInterval of zero
        /// means no app timer job is created.
        /// </summary>
        internal TimeSpan SchedulerInterval, AppTimerInterval;
        internal Collection<CapactitySettings> CapacitySettings;
        internal SyncTable<string, Data.Persisted.IPersistedStorageAccess> settingsProviders;
        internal SyncTable<string, Plugins.IPlugin> plugins;

        #region Constructors
        public ApplicationContext()
        {
            this.serviceLocator = new SyncTable<Type, IServiceContext>();
            this.instanceLocator = ContainerProvider.Get<IInstanceLocator>() as Instances.InstanceLocator;
            this.eventLocator = ContainerProvider.Get<IEventLocator>(false) as EventLocator;
            this.CapacitySettings = new Collection<CapactitySettings>(10);
            this.SchedulerInterval = DateTimeUtil.TS_MILLISECONDS_100;
            this.AppTimerInterval = DateTimeUtil.TS_MINUTES_01;
            this.settingsProviders = new SyncTable<string, Data.Persisted.IPersistedStorageAccess>();
            this.plugins = new SyncTable<string, Plugins.IPlugin>();
        }

        ~ApplicationContext()
        {
            if (this.CapacitySettings != null)
            {
                this.CapacitySettings.Clear();
                this.CapacitySettings = null;
            }

            if (this.serviceLocator != null)
                this.serviceLocator.Clear();
        }
        #endregion

        #region Event
        public void RegisterEvent<T>(short typeID, Action<DateTime, T> performHandler = null)
            where T : class, Principal.IEventData, new()
        { eventLocator.Register(typeID, performHandler); }

        public void RegisterEventUnregisteredPerformHandler(Action<DateTime, Unknown, short> performHandler)
        { eventLocator.RegisterEventUnregisteredPerformHandler(performHandler); }
        #endregion

        #region Service
        /// <summary>
        /// The context is created, stored and returned so the caller can keep configuring it after
        /// registration.
        /// </summary>
        public ServiceLocatorContext<T> RegisterService<T>(string name)
            where T : class, IService
        {
            Type type = typeof(T);
            var context = new ServiceLocatorContext<T>(name);

            serviceLocator.Add(type, context);

            return context;
        }

        /// <summary>
        /// The as-cast gives null if the stored context is not a ServiceLocatorContext&lt;T&gt;.
        /// </summary>
        public ServiceLocatorContext<T> FindService<T>(bool throwIfNotExists = true)
            where T : class, IService
        { return FindService(typeof(T), throwIfNotExists) as ServiceLocatorContext<T>; }

        /// <summary>
        /// Lookup is by exact type; with throwIfNotExists false a missing service yields null
        /// instead of an ArgumentException.
        /// </summary>
        internal IServiceContext FindService(Type type, bool throwIfNotExists = true)
        {
            var context = serviceLocator.GetValue(type);

            if (context == null && throwIfNotExists)
                throw new ArgumentException(string.Format("Service type '{0}' not registered!", type.FullName));

            return context;
        }

        public bool RemoveService<T>()
            where T : IService
        { return serviceLocator.Remove(typeof(T)); }

        public IEnumerable<IServiceContext> GetServices()
        { return serviceLocator.Values; }
        #endregion

        #region Instance
        public Models.LocatorContext<T> RegisterInstance<T>()
            where T : class, IPoolable, new()
        { return instanceLocator.Register<T>(); }

        /// <summary>
        /// A poolable type is pooled and reset on release; any other type is kept as one instance.
        /// </summary>
        public Models.LocatorContext<T> RegisterInstance<T, TInstance>()
            where T : class
            where TInstance : class, T, new()
        {
            // Decided by the service type T, not by TInstance, so a poolable implementation
            // registered behind a non-poolable interface is kept as a singleton.
            if (typeof(IPoolable).IsAssignableFrom(typeof(T)))
                return instanceLocator.Register<T, TInstance>(LocatorMode.Pooling, () => new TInstance(), v => ((IPoolable)v).Reset());

            return instanceLocator.Register<T, TInstance>(LocatorMode.Singleton, () => new TInstance());
        }

        public Models.LocatorContext<T> RegisterInstance<T>(LocatorMode mode, Func<T> creator = null, Action<T> resetter = null)
           where T : class
        { return instanceLocator.Register<T>(mode, creator, resetter); }

        /// <summary>
        /// Registers a factory; without a mode the first instance it makes is kept.
        /// </summary>
        public Models.LocatorContext<T> RegisterInstance<T>(Func<T> createFunc, LocatorMode locatorMode = LocatorMode.Singleton)
           where T : class
        { return instanceLocator.Register<T>(locatorMode, createFunc); }

        public Models.LocatorContext<T> RegisterInstance<T>(LocatorMode location, Func<T> instanceFactory)
           where T : class
        { return instanceLocator.Register<T>(location, instanceFactory); }

        /// <summary>
        /// Unlike the two-type overload without a mode, this one passes only the given resetter,
        /// which may be null.
        /// </summary>
        public Models.LocatorContext<T> RegisterInstance<T, TInstance>(LocatorMode mode, Action<T> resetter = null)
           where T : class
           where TInstance : class, T, new()
        { return instanceLocator.Register<T, TInstance>(mode, () => new TInstance(), resetter); }

        /// <summary>
        /// Adds a settings provider under the given provider type; the settings manager that
        /// routes to the providers is registered with the first one.
        /// </summary>
        public void RegisterSettingsProvider<TProvider>(byte providerType)
            where TProvider : Data.Persisted.ISettingsProvider, new()
        {
            // Get after Register returns the locator's singleton, so later calls find this same
            // manager through TryGet.
            var manager = instanceLocator.TryGet<Data.Persisted.ISettingsManager>();
            if (manager == null)
            {
                instanceLocator.Register<Data.Persisted.ISettingsManager>(LocatorMode.Singleton, () => new Data.Persisted.SettingsManager());
                manager = instanceLocator.Get<Data.Persisted.ISettingsManager>();
            }

            manager.RegisterProvider((Data.Persisted.ProviderTypes)providerType, new TProvider());
        }

        #region internals
        /// <summary>
        /// Get resolves a registered type; TryGetInstance is the variant for types that may not be
        /// registered.
        /// </summary>
        internal T GetInstance<T>()
        { return instanceLocator.Get<T>(); }

        internal T ResolveInstance<T>()
        { return instanceLocator.Get<T>(); }

        internal T TryGetInstance<T>()
        { return instanceLocator.TryGet<T>(); }
        #endregion
        #endregion

        #region Others                
        /// <summary>
        /// Stamps T onto the settings and appends them; Start applies entries in list order, so a
        /// later entry for the same type wins, and passing one settings object twice leaves it
        /// tagged with the last type.
        /// </summary>
        public void SetCapacity<T>(CapactitySettings settings)
        {
            settings.Type = typeof(T);

            CapacitySettings.Add(settings);
        }

        public void SetScheduler(TimeSpan interval)
        {
            if (interval.TotalMilliseconds <= 0)
                throw new ArgumentOutOfRangeException("interval");

            SchedulerInterval = interval;
        }

        public void SetAppTimer(TimeSpan interval)
        {
            // Zero is allowed here, unlike for the scheduler; Start then skips creating the app
            // job, so zero turns the timer off.
            if (interval.TotalMilliseconds < 0)
                throw new ArgumentOutOfRangeException("interval");

            AppTimerInterval = interval;
        }

        #region SettingsProvider
        public SyncTable<string, Data.Persisted.IPersistedStorageAccess> SettingsProviders
        { get { return this.settingsProviders; } }
        #endregion

        #region Plugin
        /// <summary>
        /// Keyed by the plugin's Name; the type arguments only constrain the instance's type.
        /// </summary>
        public void RegisterPlugin<TPlugin, TPluginInstance>(TPluginInstance plugin)
            where TPlugin : Plugins.IPlugin
            where TPluginInstance : TPlugin
        { plugins.Add(plugin.Name, plugin); }
        #endregion
        #endregion
    }
    #endregion
}
