/*
 * Base for an application's lifecycle. Create registers the instance, event and service locators
 * with ContainerProvider, plus the TextBuilder pool and IVersionInfo; it must run before an
 * ApplicationContext is built, because that constructor reads those locators. Start lets the
 * subclass fill the context in OnPrepare, then copies its settings into the scheduler, serializer
 * and buffer classes. Started hooks configuration changes and then calls OnStart, and Close shuts
 * down the worker, job, performance-counter and logging services.
 */
namespace Drarorel.Runtime.Model
{
	using System;
	using System.Collections.Concurrent;
	using Drarorel.Collections;
	using Drarorel.Data;
	using Drarorel.Diagnostics;
	using Drarorel.Net;
	using Drarorel.Net.Handlers;
	using Drarorel.Runtime.Events;
	using Drarorel.Serialization;
	using Drarorel.Threading;
	using Drarorel.Utilities;

	public abstract class ApplicationMain
	{
		protected ApplicationMain()
		{
		}

		internal virtual void Create()
		{
			var instanceLocator = new InstanceLocator();
			ContainerProvider.Register<IInstanceLocator>(instanceLocator);
			ContainerProvider.Register<IEventLocator>(new EventLocator());
			ContainerProvider.Register<IServiceLocator>(new Services.ServiceLocator());

			instanceLocator.Register<TextBuilder>(LocatorMode.Pooling, () => new TextBuilder(), s => s.Reset());
			instanceLocator.Register<IVersionInfo>(LocatorMode.Default, () => new DefaultVersionInfo(), null);
		}

		protected internal virtual void OnCreate()
		{
		}

		internal virtual void Start(String uris, ApplicationContext context)
		{
			this.OnPrepare(context);

			Scheduler.DefaultInterval = context.SchedulerInterval;
			Serializer.VersionInfo = context.ResolveInstance<IVersionInfo>();

			// Only BinaryStream and TextBuilder capacities are applied here; entries for any other
			// type are skipped.
			foreach (var settings in context.CapacitySettings)
			{
				if (settings.Type == typeof(BinaryStream))
				{
					BinaryStream.DefaultCapacity = settings.Default;
					BinaryStream.MaxReusableCapacity = settings.MaxReusable;
				}
				else if (settings.Type == typeof(TextBuilder))
				{
					TextBuilder.DefaultCapacity = settings.Default;
					TextBuilder.MaxReusableCapacity = settings.MaxReusable;
				}
			}

			// A zero interval skips the app timer job, which otherwise calls OnTimer.
			if (context.AppTimerInterval > TimeSpan.Zero)
				JobFactory.Create("app", args => this.OnTimer(), context.AppTimerInterval, context.AppTimerInterval, true, false);
		}

		internal virtual void Started()
		{
			ConfigUtil.AddListener(this.OnConfigChanged, true);
			this.OnStart();
		}

		protected virtual void OnPrepare(ApplicationContext context)
		{
		}

		protected virtual void OnStart()
		{
		}

		internal virtual void ConfigChanged()
		{
		}

		protected internal virtual void OnConfigChanged()
		{
		}

		protected internal virtual void OnTimer()
		{
		}

		internal virtual void Stop()
		{
		}

		protected internal virtual void OnStop()
		{
		}

		internal virtual void Close()
		{
			WorkerFactory.Destroy();
			JobFactory.Destroy();
			PerfCounter.Destroy();
			Logger.Destroy();
		}

		internal void SendError(Type owner, String key, String message, Exception e, Boolean logged = false, Boolean console = false)
		{
			this.OnError(new ErrorArgs(owner, key, message, logged, console, e));
		}

		public virtual void OnError(ErrorArgs args)
		{
			// Errors the caller has already logged are not logged again; the console line adds the
			// exception text after the message when there is an exception.
			if (!args.Logged)
				Logger.WriteError(args.Exception, args.Key, null);

			if (args.Console)
				Console.WriteLine(args.Exception == null ? args.Message : args.Message + Environment.NewLine + ExceptionUtil.ToMessage(args.Exception, false));
		}

		public virtual void OnClose()
		{
		}

		internal void GcCollectRequire()
		{
		}
	}
}
