/*
 * Collects what an application sets up before start: event types and handlers, service contexts,
 * instance registrations, a session loader, scheduler and app-timer intervals, buffer capacities
 * and settings providers. Event and instance registrations go straight to the EventLocator and
 * InstanceLocator taken from ContainerProvider at construction. Services, capacities and providers
 * stay in tables on this object. ApplicationMain.Start reads SchedulerInterval, CapacitySettings,
 * AppTimerInterval and the IVersionInfo instance from here, so values set after Start are not
 * picked up by it.
 */
namespace Drarorel.Runtime
{
	using System;
	using System.Collections.Generic;
	using Drarorel.Collections;
	using Drarorel.Data.Persisted;
	using Drarorel.Diagnostics;
	using Drarorel.Net;
	using Drarorel.Runtime.Events;
	using Drarorel.Runtime.Model;
	using Drarorel.Runtime.Notifications;
	using Drarorel.Runtime.Services;
	using Drarorel.Utilities;

	public class ApplicationContext : Container
	{
		/// <summary>
		/// Service contexts keyed by the T given to RegisterService, read back by FindService and
		/// dropped by RemoveService.
		/// </summary>
		private readonly SyncTable<Type, IServiceContext> serviceLocator;
		private readonly InstanceLocator instanceLocator;
		private readonly EventLocator eventLocator;
		private readonly NotificationLocator notificationLocator;
		internal bool GenerateCodeFiles;
		internal IHandlerSelector HandlerSelector;
		internal Func<IServiceHandler, bool> SessionLoader;
		internal bool SessionPersisted;
		internal bool SessionEnabled;
		internal TimeSpan SchedulerInterval;
		internal TimeSpan AppTimerInterval;
		internal List<CapactitySettings> CapacitySettings;
		internal SyncTable<byte, List<ISettingsProvider>> settingsProviders;

		public ApplicationContext()
		{
			this.serviceLocator = new SyncTable<Type, IServiceContext>();
			// ContainerProvider.Get throws ApplicationException for an unregistered type, so these
			// locators must be registered before this constructor runs, as ApplicationMain.Create
			// does.
			this.instanceLocator = ContainerProvider.Get<IInstanceLocator>() as InstanceLocator;
			this.eventLocator = ContainerProvider.Get<IEventLocator>() as EventLocator;
			this.notificationLocator = ContainerProvider.Get<INotificationLocator>() as NotificationLocator;
			this.CapacitySettings = new List<CapactitySettings>(10);
			this.SchedulerInterval = DateTimeUtil.TS_MILLISECONDS_100;
			this.AppTimerInterval = DateTimeUtil.TS_MINUTES_01;
			this.SessionPersisted = false;
			this.settingsProviders = new SyncTable<byte, List<ISettingsProvider>>();
		}

		~ApplicationContext()
		{
			this.SessionLoader = null;

			if (this.CapacitySettings != null)
			{
				this.CapacitySettings.Clear();
				this.CapacitySettings = null;
			}

			if (this.serviceLocator != null)
			{
				this.serviceLocator.Clear();
			}
		}

		public void RegisterEvent<T>(short typeID, Action<DateTime, T> performHandler = null)
			where T : class, IEventData, new()
		{
			this.eventLocator.Register(typeID, performHandler);
		}

		/// <summary>
		/// Convert.ToInt16 takes the enum's numeric value and throws OverflowException outside the
		/// Int16 range, so enum members used as event types must fit in a short.
		/// </summary>
		public void RegisterEvent<T>(Enum type, Action<DateTime, T> performHandler = null)
			where T : class, IEventData, new()
		{
			this.eventLocator.Register(Convert.ToInt16(type), performHandler);
		}

		/// <summary>
		/// Fallback for events whose type ID has no registration; EventLocator.Perform throws when
		/// such an event arrives and none is set.
		/// </summary>
		public void RegisterEventUnregisteredPerformHandler(Action<DateTime, Unknown, short> performHandler)
		{
			this.eventLocator.RegisterEventUnregisteredPerformHandler(performHandler);
		}

		public ServiceLocatorContext<T> RegisterService<T>(string name, short code)
			where T : class, IService
		{
			var type = typeof(T);
			// A new context per call, keyed by typeof(T); FindService<T> later returns this same
			// object.
			var context = new ServiceLocatorContext<T>(name, code);
			this.serviceLocator.Add(type, context);
			return context;
		}

		public ServiceLocatorContext<T> FindService<T>(bool throwIfNotExists = true)
			where T : class, IService
		{
			return this.FindService(typeof(T), throwIfNotExists) as ServiceLocatorContext<T>;
		}

		internal IServiceContext FindService(Type type, bool throwIfNotExists = true)
		{
			var context = this.serviceLocator.GetValue(type);
			// With throwIfNotExists false a missing type yields null; with the default true it
			// raises ArgumentException naming the type.
			if (context == null)
			{
				if (throwIfNotExists)
					throw new ArgumentException(String.Format("Service type '{0}' not registered!", type.FullName));
			}
			return context;
		}

		public bool RemoveService<T>()
			where T : IService
		{
			return this.serviceLocator.Remove(typeof(T));
		}

		public IEnumerable<IServiceContext> GetServices()
		{
			return this.serviceLocator.Values;
		}

		public void GenerateDynamicCodeFiles()
		{
			this.GenerateCodeFiles = true;
		}

		/// <summary>
		/// Pooled registration: objects come from the parameterless constructor, and Reset runs on
		/// each one released back to the pool.
		/// </summary>
		public LocatorContext<T> RegisterInstance<T>()
			where T : class, IPoolable, new()
		{
			return this.instanceLocator.Register<T>(LocatorMode.Pooling, delegate { return new T(); }, delegate(T i) { i.Reset(); });
		}

		public LocatorContext<T> RegisterInstance<T>(LocatorMode mode, Func<T> creator, Action<T> resetter = null)
			where T : class
		{
			return this.instanceLocator.Register<T>(mode, creator, resetter);
		}

		public LocatorContext<T> RegisterInstance<T, TInstance>()
			where T : class, IPoolable
			where TInstance : T, new()
		{
			return this.instanceLocator.Register<T>(LocatorMode.Pooling, delegate { return new TInstance(); }, delegate(T i) { i.Reset(); });
		}

		public LocatorContext<T> RegisterInstance<T, TInstance>(LocatorMode mode, Action<T> resetter = null)
			where T : class
			where TInstance : T, new()
		{
			return this.instanceLocator.Register<T>(mode, delegate { return new TInstance(); }, resetter);
		}

		internal T ResolveInstance<T>()
		{
			return this.instanceLocator.Resolve<T>();
		}

		internal T TryResolveInstance<T>()
		{
			return this.instanceLocator.TryResolve<T>();
		}

		public void RegisterSessionLoader(Func<IServiceHandler, bool> handler, bool persisted = false, bool enabled = true)
		{
			this.SessionLoader = handler;
			this.SessionPersisted = persisted;
			this.SessionEnabled = enabled;
		}

		public void SetCapacity<T>(CapactitySettings settings)
		{
			// Type is overwritten with T; ApplicationMain.Start applies only entries whose Type is
			// BinaryStream or TextBuilder.
			settings.Type = typeof(T);
			this.CapacitySettings.Add(settings);
		}

		public void SetScheduler(TimeSpan interval)
		{
			if (interval.TotalMilliseconds <= 0d)
				throw new ArgumentOutOfRangeException("interval");

			this.SchedulerInterval = interval;
		}

		public void SetAppTimer(TimeSpan interval)
		{
			// Unlike SetScheduler, zero passes here, and ApplicationMain.Start creates the timer
			// job only for an interval above zero, so zero turns the app timer off.
			if (interval.TotalMilliseconds < 0)
				throw new ArgumentOutOfRangeException("interval");

			this.AppTimerInterval = interval;
		}

		public void RegisterSettingsProvider<TProvider>(byte providerType)
			where TProvider : ISettingsProvider, new()
		{
			List<ISettingsProvider> providers;
			if (!this.settingsProviders.TryGetValue(providerType, out providers))
				this.settingsProviders.Add(providerType, providers = new List<ISettingsProvider>());

			providers.Add(new TProvider());
		}
	}
}
