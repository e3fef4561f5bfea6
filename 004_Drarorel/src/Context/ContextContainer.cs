/*
 * Gives static access to application-wide services resolved through InstanceProvider and
 * ContainerProvider, runs repeating OnTimer callbacks for registered contexts through JobFactory,
 * and broadcasts application lifecycle and status changes. Register files each context into up to
 * two lists: start, stop, connection and status changes go to the IApplicationAwareContext list,
 * and suspend and resume phases go to the IApplicationAwareProvider list. Every broadcast enqueues
 * its handler on the framework dispatcher, so the try/catch blocks surround the enqueue call
 * rather than the handler's own execution. The quitting and active flags are shared with the timer
 * callback: stopping ends every timer chain, while suspending only skips OnTimer calls.
 */
using System;
using System.Collections.Generic;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Core;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Framework.Core.Runtime;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Framework.Net;
using Drarorel.Net;
using Drarorel.Plugins;
using Drarorel.Providers;
using Drarorel.Providers.Models;
using Drarorel.Runtime;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Context
{
	/// <summary>
	/// Application contexts and settings are defined here.
	/// Contexts are game specific classes that extend the <see cref="IContext"/>
	/// </summary>
	public static class ContextContainer
	{

        /// <summary>
        /// Property returns the instance of active IGameContext 
        /// </summary>
        public static IGameContext GameContext
		{
			get { return InstanceProvider.TryGet<IGameContext>(); }
		}


        /// <summary>
        /// Property that returns the server communication settings 
        /// </summary>
        public static CommunicatorSettingsBase CommunicatorSettings
		{
			get{ return InstanceProvider.Get<ICommunicatorSettings, CommunicatorSettingsBase>(); }
		}

        /// <summary>
        /// Enables access to the application's event consumer. May be used to add custom even handling logic
        /// </summary>
        public static IEventConsumer EventConsumer
        {
            get { return InstanceProvider.TryGet<IEventConsumer>(); }
        }

        /// <summary>
        /// Access a local persisted storage provider
        /// </summary>
        public static IPersistedStorageAccessProvider LocalSettings
        {
            // Unlike the other properties, this one resolves from ContainerProvider.Providers
            // instead of InstanceProvider.
            get { return ContainerProvider.Providers.TryGet<IPersistedStorageAccessProvider>(); }
        }

        /// <summary>
        /// The settings manager that routes to the settings providers registered by type.
        /// </summary>
        public static Data.Persisted.ISettingsManager SettingsManager
        {
            get { return InstanceProvider.Get<Data.Persisted.ISettingsManager>(); }
        }




        /// <summary>
        /// Lower bound in milliseconds for every timer delay, so a context reporting a 20 ms
        /// interval still runs at most every 100 ms.
        /// </summary>
        internal const long MIN_CONTEXT_SCHEDULER_INTERVAL = 100;

        /// <summary>
        /// All the contexts that are not null and need to be informed of application life cycle events
        /// </summary>
		private static List<IApplicationAwareContext> appContexts;
        /// <summary>
        /// Both lists are created lazily on the first matching Register call and stay null until
        /// then, which is why every broadcast checks for null.
        /// </summary>
        private static List<IApplicationAwareProvider> appProviders;

        /// <summary>
        /// Set by OnApplicationStop; once true, OnScheduledTimer returns before its finally block,
        /// so no timer chain is registered again.
        /// </summary>
        private static bool quitting;

        /// <summary>
        /// Cleared by OnApplicationSuspend and set by OnApplicationResume; unlike quitting, it only
        /// skips OnTimer while the job keeps rescheduling itself.
        /// </summary>
        private static bool active = true;


        /// <summary>
        /// Timed callback cycle ...
        /// </summary>
        private static void OnScheduledTimer(IContext context)
        {
            // die with honor ...
            if (quitting){
                return;
            }

            var update = context;
            if (update == null){
                return;
            }

            // Wrapping the call keeps a throwing context from breaking its own schedule, because
            // the finally block still re-registers it.
            try
            {
				if (active)
				{
					update.OnTimer();
				}
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "ContextContainer.OnScheduledTimer", "Error invoking OnTimer to IContext: " + update.Name);
            }
			finally
			{
				// The next run is registered only after this one finishes, and TimerEnabled is
				// read again each cycle, so a context that reports false ends its chain here.
				if (update.TimerEnabled)
				{
                    // The registration offset is not applied again: a context with interval 1000
                    // registered with offset 1000 waits 2000 ms first, then 1000 ms on every later
                    // cycle.
                    JobFactory.Register<IContext>(TimeSpan.FromMilliseconds(Math.Max(MIN_CONTEXT_SCHEDULER_INTERVAL, update.TimerIntervalMilis)), OnScheduledTimer, update);
				}
			}
        }


        /// <summary>
        /// Get an <see cref="IGameContext" /> instance 
        /// </summary>
        public static TGameContext GetGameContext<TGameContext>()
            where TGameContext : class, IGameContext
        {
            return InstanceProvider.Get<IGameContext, TGameContext>();
        }


		
		/// <summary>
		/// Registers an <see cref="IPlugin" />
		/// </summary>
		/// <param name="plugin">plugin</param>
		/// <param name="timerHandlerOffsetMilis">The offset applied to the timer interval of the plugin</param>
		public static void RegisterPlugin(IPlugin plugin, int timerHandlerOffsetMilis = 0)
		{
			// Plugins are handed to PluginsContainer and never enter appContexts or appProviders.
			PluginsContainer.RegisterPlugin(plugin, timerHandlerOffsetMilis);
		}


		/// <summary>
		/// Registers an <see cref="IContext" />
		/// </summary>
		/// <param name="context">context</param>
		/// <param name="timerHandlerOffsetMilis">The offset applied to the timer interval of the context</param>
		public static void Register(IContext context, int timerHandlerOffsetMilis = 0)
        {
            if (context == null)
            {
                Logger.WriteWarning("ContextContainer.Register", "Trying to register null IContext object!");
                return;
            }


			// store context if it needs OnApplicationStart, OnApplicationStop, OnApplicationSuspend and OnApplicationResume calls
			if (context is IApplicationAwareContext)
			{
                // A context implementing both interfaces lands in both lists, and there is no
                // duplicate check, so registering the same object twice repeats every notification
                // to it.
                if (ContextContainer.appContexts == null)
                {
                    ContextContainer.appContexts = new List<IApplicationAwareContext>();
                }
                ContextContainer.appContexts.Add(context as IApplicationAwareContext);
			}
            if (context is IApplicationAwareProvider)
            {
                if (ContextContainer.appProviders == null)
                {
                    ContextContainer.appProviders = new List<IApplicationAwareProvider>();
                }
                ContextContainer.appProviders.Add(context as IApplicationAwareProvider);
            }

			// TimerEnabled is checked only here for the first run; a context that reports false at
			// registration never gets scheduled.
			if (context.TimerEnabled)
			{
                // Negative offsets are clamped to 0 before the floor is applied: interval 500 with
                // offset 1000 gives 1500 ms, and interval 50 with offset -200 gives max(100, 50) =
                // 100 ms.
                TimeSpan timeOut = TimeSpan.FromMilliseconds(Math.Max(MIN_CONTEXT_SCHEDULER_INTERVAL, context.TimerIntervalMilis + Math.Max(0, timerHandlerOffsetMilis)));
				JobFactory.Register<IContext>(timeOut, OnScheduledTimer, context);
			}
        }




        internal static void OnApplicationStart()
        {
            if (appContexts == null || appContexts.Count == 0) {
                return;
            }

            // The dispatcher is looked up once per broadcast and reused for every context in the
            // loop.
            var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
            for (int i = 0; i < appContexts.Count; i++) {
                try {
                    // Copying the element into a local gives each delegate its own captured
                    // reference; capturing i directly would share one variable whose value has
                    // moved on by the time the delegate runs.
                    IApplicationAwareContext context = appContexts[i];
                    dispatcher.MainThreadEnqueue(delegate () { context.OnApplicationStart(); });
                }
                catch (Exception ex) {
                    Logger.WriteError(ex, "ContextContainer.OnApplicationStart", "Error invoking OnApplicationStart to IApplicationAwareContext: " + appContexts[i].Name);
                }
            }
        }


        internal static void OnApplicationStop()
		{
            // Set before the empty-list check so that timers stop even when no application-aware
            // contexts were registered.
            quitting = true;

            if (appContexts == null || appContexts.Count == 0) {
				return;
			}

			var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
            for (int i=0; i<appContexts.Count; i++){
                try{
                    IApplicationAwareContext context = appContexts[i];
                    dispatcher.MainThreadEnqueue(delegate() { context.OnApplicationStop(); });
                }
                catch (Exception ex){
					Logger.WriteError(ex, "ContextContainer.OnApplicationStop", "Error invoking OnApplicationStop to IApplicationAwareContext: " + appContexts[i].Name);
                }
            }
            // Clearing after the loop leaves the already enqueued delegates intact, since each
            // holds its own captured context; later start or status broadcasts then find an empty
            // list, while appProviders is left as is.
            appContexts.Clear();
        }


        internal static void OnApplicationSuspend()
		{
			// Cleared before the plugins and providers are told, so any OnTimer tick that fires
			// during suspension is skipped.
			active = false;

			PluginsContainer.Suspend();

            var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
			if (appProviders != null && appProviders.Count > 0)
			{
                for (int i = 0; i < appProviders.Count; i++)
				{
					try
					{
						IApplicationAwareProvider context = appProviders[i];
						dispatcher.MainThreadEnqueue(delegate() { context.OnApplicationSuspend(); });
					}
					catch (Exception ex)
					{
						Logger.WriteError(ex, "ContextContainer.OnApplicationSuspend", "Error invoking OnApplicationSuspend to IApplicationAwareProvider: " + appProviders[i].Name);
					}		
				}
			}
		}
        /// <summary>
        /// This second phase neither changes the active flag nor calls PluginsContainer; it only
        /// forwards to the providers.
        /// </summary>
        internal static void OnApplicationSuspended()
		{
            var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
			if (appProviders != null && appProviders.Count > 0)
			{
                for (int i = 0; i < appProviders.Count; i++)
				{
					try
					{
						IApplicationAwareProvider context = appProviders[i];
			            dispatcher.MainThreadEnqueue(delegate () { context.OnApplicationSuspended(); });
					}
					catch (Exception ex)
					{
						Logger.WriteError(ex, "ContextContainer.OnApplicationSuspended", "Error invoking OnApplicationSuspended to IApplicationAwareProvider: " + appProviders[i].Name);
					}
				}
			}
		}
        internal static void OnApplicationResume()
		{
			// Set before the plugins resume, so timer ticks start calling OnTimer again right
			// away.
			active = true;

			PluginsContainer.Resume();

            var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
			if (appProviders != null && appProviders.Count > 0)
			{
                for (int i = 0; i < appProviders.Count; i++)
				{
					try
					{
						IApplicationAwareProvider context = appProviders[i];
						dispatcher.MainThreadEnqueue(delegate() { context.OnApplicationResume(); });
					}
					catch (Exception ex)
					{
						Logger.WriteError(ex, "ContextContainer.OnApplicationResume", "Error invoking OnApplicationResume to IApplicationAwareProvider: " + appProviders[i].Name);
					}
				}
			}
		}
        /// <summary>
        /// The same args instance is captured by every enqueued delegate and shared by all
        /// providers.
        /// </summary>
        internal static void OnApplicationResumed(ApplicationResumeArgs args)
        {
            var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
            if (appProviders != null && appProviders.Count > 0)
            {
                for (int i = 0; i < appProviders.Count; i++)
				    {
                        try
                        {
                            IApplicationAwareProvider context = appProviders[i];
                            dispatcher.MainThreadEnqueue(delegate() { context.OnApplicationResumed(args); });
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteError(ex, "ContextContainer.OnApplicationResumed", "Error invoking OnApplicationResumed to IApplicationAwareProvider: " + appProviders[i].Name);
                        }
				    }
            }
        }
        internal static void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            // When no contexts are registered, only the plugins are told about the change.
            if (appContexts == null || appContexts.Count == 0)
            {
                PluginsContainer.OnConnectionStatusChanged(oldStatus, newStatus);
                return;
            }

            var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
            for (int i=0; i<appContexts.Count; i++){
                try{
                    IApplicationAwareContext context = appContexts[i];
                    dispatcher.MainThreadEnqueue(delegate() { context.OnConnectionStatusChanged(oldStatus, newStatus); });
                }
                catch (Exception ex){
                    Logger.WriteError(ex, "ContextContainer.OnConnectionStatusChanged", "Error invoking OnConnectionStatusChanged to IApplicationAwareContext: " + appContexts[i].Name);
                }
            }

			// Plugins are told after the contexts' handlers have been enqueued, and on both paths
			// they receive the same old and new status.
			PluginsContainer.OnConnectionStatusChanged(oldStatus, newStatus);
        }
        internal static void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
		{
			// Same early return as the connection change: with no contexts, only plugins are
			// notified.
			if (appContexts == null || appContexts.Count == 0)
			{
				PluginsContainer.OnApplicationStatusChanged(oldStatus, newStatus);
				return;
			}

			var dispatcher = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;
            for (int i = 0; i < appContexts.Count; i++)
			{
				try
				{
					IApplicationAwareContext context = appContexts[i];
					dispatcher.MainThreadEnqueue(delegate() { context.OnApplicationStatusChanged(oldStatus, newStatus); });
				}
				catch (Exception ex)
				{
					Logger.WriteError(ex, "ContextContainer.OnApplicationStatusChanged", "Error invoking OnApplicationStatusChanged to IApplicationAwareContext: " + appContexts[i].Name);
				}
			}

			// As with connection changes, plugins are always notified, whether or not any contexts
			// exist.
			PluginsContainer.OnApplicationStatusChanged(oldStatus, newStatus);
		}
    }
}
