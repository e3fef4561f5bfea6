/*
 * Drives the application through creation, startup, suspension, resumption and shutdown, with
 * subclasses supplying the dispatcher, the communicator settings, the configuration and the hooks.
 * Create installs logging and loads the configuration, Start registers plugins, services and
 * settings providers, Started connects the user and ends in Running, and Stop tears everything
 * down. One static applicationStatus is advanced by ChangeApplicationStatus, which notifies the
 * context container and the subclass. Suspend and Resume share flags guarded by suspendLock, and a
 * resume finishes on a worker in ResumeAsync.
 */
using System.Text;
using Drarorel.Collections;
using Drarorel.Communication;
using Drarorel.Compression;
using Drarorel.Configuration;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Core.Runtime.Tasks;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Framework.Core.Runtime.Services;
using Drarorel.Framework.Net;
using Drarorel.Net;
using Drarorel.Plugins;
using Drarorel.Providers.Models;
using Drarorel.Runtime;
using Drarorel.Runtime.Notifications;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Serialization.Binary;
using Drarorel.Serialization.Json;
using Drarorel.Statistics;
using Drarorel.Threading;
using Drarorel.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Drarorel.Core
{
	using ServiceLocator = Drarorel.Runtime.Services.ServiceLocator;
	public abstract class ApplicationFrameworkCore : ApplicationMain
	{
		protected ApplicationFrameworkCore()
		{
		}

		protected abstract Drarorel.Threading.IDispatcher CreateDispatcher();

		protected abstract ICommunicatorSettings CreateCommunicatorSettings();

		protected abstract void LoadConfiguration(out string configXml, out string persistedDataPath, out string cacheDataPath, out string dataPath, out string streamingAssetsPath);

		protected abstract void OnWriteMessage(ClientLogMessage logMessage);

		protected abstract void OnConnectionStatusChanged(Drarorel.Net.ConnectionStatus oldStatus, Drarorel.Net.ConnectionStatus newStatus);

		protected abstract void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus);

		protected abstract bool TryRestoreSessionOnResume();

		protected abstract void OnRegisterPlugins(ApplicationContext context);

		protected abstract void OnStartFinished();

		/// <summary>
		/// The log hooks are installed before base.Create so that its output is captured. A
		/// configuration failure is not thrown here; it is kept in configEx and rethrown by
		/// Started, so creation still completes.
		/// </summary>
		internal override void Create()
		{
			Logger.UpdateTracingDescriptor(null);
			ClientLogWriter.OnWriteMessage = new Action<ClientLogMessage>(this.OnWriteMessage);
			AppDomain.CurrentDomain.UnhandledException += Logger.OnAppDomainUnhandledException;
			base.Create();
			ContainerProvider.Register<INotificationLocator>(new NotificationLocator());
			// Per-request lifetime keeps the instance the factory made on the first resolution.
			ContainerProvider.Instance.Register<Drarorel.Threading.IDispatcher>(LocatorMode.PerRequestLifeTime, new Func<Drarorel.Threading.IDispatcher>(this.CreateDispatcher), null);
			try
			{
				string configXml;
				string persistedDataPath;
				string cacheDataPath;
				string dataPath;
				string streamingAssetsPath;
				this.LoadConfiguration(out configXml, out persistedDataPath, out cacheDataPath, out dataPath, out streamingAssetsPath);
				ConfigManager.Init(configXml, persistedDataPath, cacheDataPath, dataPath, streamingAssetsPath);
			}
			catch (Exception ex)
			{
				this.configEx = ex;
			}
		}

		public static Drarorel.Threading.IDispatcher DispatcherX
		{
			get
			{
				return ApplicationManager.Main.Dispatcher;
			}
		}

		/// <summary>
		/// Can be called from any thread. The handler is queued for the main thread, and the app
		/// instance is looked up when the queued delegate runs, not when it is queued.
		/// </summary>
		internal static void ConnectionStatusChanged(Drarorel.Net.ConnectionStatus oldStatus, Drarorel.Net.ConnectionStatus newStatus)
		{
			DispatcherX.MainThreadEnqueue(delegate()
			{
				ApplicationManager.Get<ApplicationFrameworkCore>().OnConnectionStatusChanged(oldStatus, newStatus);
			});
		}

		/// <summary>
		/// Does nothing when the status is unchanged, so repeated calls produce no trace and no
		/// callbacks. The static field is updated before the context container and then the
		/// subclass are notified, so both already see the new value.
		/// </summary>
		protected static void ChangeApplicationStatus(ApplicationStatus newStatus)
		{
			if (ApplicationFrameworkCore.applicationStatus != newStatus)
			{
				Logger.WriteTrace("Application.Status", null, null, null, LogOutputFlags.None, new CustomLogEventData
				{
					S1 = newStatus.ToString()
				});
				ApplicationStatus applicationStatus = ApplicationFrameworkCore.applicationStatus;
				ApplicationFrameworkCore.applicationStatus = newStatus;
				ContextContainer.OnApplicationStatusChanged(applicationStatus, ApplicationFrameworkCore.applicationStatus);
				ApplicationManager.Get<ApplicationFrameworkCore>().OnApplicationStatusChanged(applicationStatus, ApplicationFrameworkCore.applicationStatus);
			}
		}

		/// <summary>
		/// Override it to return false and startup skips the game-context connect and goes straight
		/// to StartFinished.
		/// </summary>
		protected virtual bool ConnectUserOnAppStart
		{
			get
			{
				return true;
			}
		}

		protected virtual bool SuspendResumeAllowed
		{
			get
			{
				return true;
			}
		}

		public bool IsSuspended
		{
			get
			{
				return this.suspended;
			}
		}

		internal override void Close()
		{
			AppDomain.CurrentDomain.UnhandledException -= Logger.OnAppDomainUnhandledException;
			base.Close();
		}

		/// <summary>
		/// Errors from plugin registration or preparation are logged and startup continues. A
		/// service without an instance, or a failing settings provider, throws and leaves the
		/// status at Initializing.
		/// </summary>
		internal override void Start(string uris, ApplicationContext context)
		{
			ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.Initializing);
			context.RegisterInstance<ICommunicatorSettings>(LocatorMode.PerRequestLifeTime, new Func<ICommunicatorSettings>(CreateCommunicatorSettings), null);
			try
			{
				this.OnRegisterPlugins(context);
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex, null, null, null, LogOutputFlags.None, null);
			}
			base.Start(uris, context);
			try
			{
				this.OnPreparePlugins(context);
				IEventConsumer eventConsumer = ContextContainer.EventConsumer;
				if (eventConsumer != null)
				{
					// Only the plugins that survived OnPreparePlugins are still in context.plugins
					// when they are handed to the event consumer.
					eventConsumer.RegisterPlugins(context.plugins.Values);
				}
			}
			catch (Exception ex2)
			{
				Logger.WriteError(ex2, null, null, null, LogOutputFlags.None, null);
			}
			ServiceLocator serviceLocator = ContainerProvider.Get<IServiceLocator>(true) as ServiceLocator;
			foreach (IServiceContext serviceContext in context.GetServices())
			{
				if (serviceContext.Instance == null)
				{
					throw new ApplicationException(string.Format("Service registered type '{0}' ({1}) must provide instance!", serviceContext.Interface.FullName, serviceContext.Name));
				}
				// Each service is registered twice, once under its interface and once under its
				// instance, so it can be found by either key.
				serviceLocator.RegisterInternal(serviceContext.Interface, serviceContext);
				serviceLocator.RegisterInternal(serviceContext.Instance, serviceContext);
			}
			foreach (KeyValuePair<string, Drarorel.Data.Persisted.IPersistedStorageAccess> keyValuePair in context.settingsProviders)
			{
				try
				{
					ContainerProvider.Providers.Get<IPersistedStorageAccessProvider>().AddStorage(keyValuePair.Value, false);
				}
				catch (Exception inner)
				{
					// Wraps the error with the provider's concrete type name, and the providers
					// after it are not loaded.
					throw new ApplicationException("Error loading settings provider of type: " + keyValuePair.Value.GetType().FullName, inner);
				}
			}
			if (ContextContainer.CommunicatorSettings != null)
			{
			}
			ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.Initialized);
		}

		/// <summary>
		/// Returns at once when the plugin set is null or empty. A plugin whose OnPrepare or
		/// registration throws is removed by name, and its exception goes into pluginsEx instead of
		/// stopping the other plugins.
		/// </summary>
		private void OnPreparePlugins(ApplicationContext context)
		{
			if (CollectionUtil.IsNullOrEmpty(context.plugins))
			{
				return;
			}
			ReadOnlyCollection<IPlugin> values = context.plugins.Values;
			for (int i = 0; i < values.Count; i++)
			{
				try
				{
					values[i].OnPrepare(context);
					ContextContainer.RegisterPlugin(values[i], 1000);
				}
				catch (Exception ex)
				{
					context.plugins.Remove(values[i].Name);
					this.pluginsEx.Add(ex);
				}
			}
		}

		protected virtual void OnSettingsProvidersLoaded()
		{
		}

		/// <summary>
		/// The service locator client is registered both in the context and in the global
		/// ContainerProvider. The JSON, binary and gzip helpers are registered per thread, each
		/// with a delegate that calls Reset on the instance. TrafficStatistics is created here so
		/// that Started can enable it.
		/// </summary>
		protected override void OnPrepare(ApplicationContext context)
		{
			base.OnPrepare(context);
			ServiceLocatorClient serviceLocatorClient = context.RegisterInstance<IServiceLocator, ServiceLocatorClient>(LocatorMode.PerRequestLifeTime, null).GetInstance() as ServiceLocatorClient;
			ContainerProvider.Register<IServiceLocator>(serviceLocatorClient);
			context.RegisterInstance<JsonBuilder>(LocatorMode.PerThread, () => new JsonBuilder(), delegate(JsonBuilder s)
			{
				s.Reset();
			});
			context.RegisterInstance<JsonParser>(LocatorMode.PerThread, () => new JsonParser(), delegate(JsonParser s)
			{
				s.Reset();
			});
			context.RegisterInstance<BinaryBuilder>(LocatorMode.PerThread, () => new BinaryBuilder(), delegate(BinaryBuilder s)
			{
				s.Reset();
			});
			context.RegisterInstance<BinaryParser>(LocatorMode.PerThread, () => new BinaryParser(), delegate(BinaryParser s)
			{
				s.Reset();
			});
			context.RegisterInstance<BinaryStream>(LocatorMode.PerThread, () => new BinaryStream(), delegate(BinaryStream s)
			{
				s.Reset();
			});
			context.RegisterInstance<GZipEncoder>(LocatorMode.PerThread, () => new GZipEncoder(), delegate(GZipEncoder s)
			{
				s.Reset();
			});
			context.RegisterInstance<GZipDecoder>(LocatorMode.PerThread, () => new GZipDecoder(), delegate(GZipDecoder s)
			{
				s.Reset();
			});
			ContextContainer.Register(context.RegisterInstance<TrafficStatistics>(LocatorMode.PerRequestLifeTime, () => new TrafficStatistics(), null).CreateInstance(), 0);
		}

		/// <summary>
		/// If Create caught a configuration error, it is logged and rethrown here, which aborts the
		/// start before the game context is initialized.
		/// </summary>
		internal override void Started()
		{
			if (this.configEx != null)
			{
				Logger.WriteError(this.configEx, "ApplicationFramework.OnStart", "Error initializing application (config.xml).", null, LogOutputFlags.None, null);
				throw new ApplicationException("Error setting up config file!", this.configEx);
			}
			InstanceProvider.Get<IGameContext>().Init();
			InstanceProvider.Get<TrafficStatistics>().Enabled = DiagnosticsSection.Instance.TrafficStatisticsEnabled;
			ContextContainer.OnApplicationStart();
			base.Started();
			this.ConnectAtStartup();
		}

		/// <summary>
		/// Either way the app reaches StartFinished. After a connect, that happens only when the
		/// game context invokes the callback.
		/// </summary>
		private void ConnectAtStartup()
		{
			ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.UserConnecting);
			if (this.ConnectUserOnAppStart)
			{
				InstanceProvider.Get<IGameContext>().Connect(new Action(this.StartFinished));
				return;
			}
			this.StartFinished();
		}

		/// <summary>
		/// The base stops first. Then Quitting is announced, everything is reset with
		/// ResetFlags.All, OnQuit runs, and the configuration is cleared last.
		/// </summary>
		internal override void Stop()
		{
			base.Stop();
			ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.Quitting);
			ContextContainer.OnApplicationStop();
			this.Reset(ResetFlags.All);
			this.OnQuit();
			ConfigManager.Clear();
		}

		public virtual void OnQuit()
		{
		}

		/// <summary>
		/// The service invoker always gets the flags. The game context is reset when ClearSession
		/// or ResetGameContext is set, and the subclass OnReset runs last with the same flags.
		/// </summary>
		public void Reset(ResetFlags flags = ResetFlags.All)
		{
			Logger.WriteDebug("ApplicationFramework.Reset", "Resetting app with flags: " + flags.ToString(), null, null, LogOutputFlags.None, null);
			InstanceProvider.Get<IServiceInvoker>().Reset(flags);
			if ((flags & ResetFlags.ClearSession) == ResetFlags.ClearSession)
			{
				ContextContainer.GameContext.Reset();
			}
			if ((flags & ResetFlags.ResetGameContext) == ResetFlags.ResetGameContext && ContextContainer.GameContext != null)
			{
				ContextContainer.GameContext.Reset();
			}
			this.OnReset(flags);
		}

		protected abstract void OnReset(ResetFlags flags);

		/// <summary>
		/// The flags are checked under suspendLock, but the suspend steps run outside it. A second
		/// Suspend does nothing, except that while a resume is pending it sets suspendAfterResume
		/// so that ResumeAsync can suspend again when it finishes.
		/// </summary>
		protected void Suspend()
		{
			lock (this.suspendLock)
			{
				if (this.suspended)
				{
					if (this.resumePending)
					{
						this.suspendAfterResume = true;
					}
					return;
				}
			}
			try
			{
				// Compares by enum order, so only statuses at or after Initialized move to
				// Suspending; a suspend during startup leaves the status alone.
				if (ApplicationFrameworkCore.applicationStatus >= ApplicationStatus.Initialized)
				{
					ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.Suspending);
				}
				try
				{
					this.OnPause();
				}
				catch (Exception ex)
				{
					Logger.WriteError(ex, "ApplicationFramework.Suspend.OnPause", null, null, LogOutputFlags.None, null);
				}
				Comet.Suspend();
				InstanceProvider.Get<IServiceInvoker>().Suspend();
				ThreadMultiworkerEmulator.Suspend();
				ContextContainer.OnApplicationSuspend();
				this.OnPaused();
			}
			finally
			{
				// The finally block runs even if a step throws, so the app is always marked
				// suspended and the time is recorded for the resume duration. Suspended is
				// assigned directly, so no trace or status callbacks fire for it.
				this.lastSuspendTime = DateTime.UtcNow;
				if (ApplicationFrameworkCore.applicationStatus >= ApplicationStatus.Initialized)
				{
					ApplicationFrameworkCore.applicationStatus = ApplicationStatus.Suspended;
				}
				this.suspended = true;
			}
		}

		/// <summary>
		/// Clears any re-suspend queued during the current resume. Returns when the app is not
		/// suspended or the status is already Resuming. Otherwise it marks a resume as pending,
		/// calls OnResume on the caller's thread and leaves the rest to ResumeAsync on the
		/// suspendResume worker.
		/// </summary>
		protected void Resume()
		{
			lock (this.suspendLock)
			{
				this.suspendAfterResume = false;
				if (!this.suspended || ApplicationFrameworkCore.applicationStatus == ApplicationStatus.Resuming)
				{
					return;
				}
				this.resumePending = true;
			}
			this.OnResume();
			WorkerFactory.Enqueue("suspendResume", new Action(this.ResumeAsync), new object[0]);
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnPaused()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnResumed(ApplicationResumeArgs args)
		{
		}

		public static long RealtimeSinceStartup
		{
			get
			{
				// The tick difference is divided by 10,000 ticks per millisecond and truncated, so
				// 25,000,000 ticks give 2500.
				return (long)((DateTime.UtcNow.Ticks - ApplicationFrameworkCore.rootTimestamp) / 10000.0);
			}
		}

		public static string GetDurationString()
		{
			long ticks = DateTime.UtcNow.Ticks - ApplicationFrameworkCore.rootTimestamp;
			return ApplicationFrameworkCore.ToString(TimeSpan.FromTicks(ticks));
		}

		public static void ReportDuration(string section)
		{
			Logger.WriteTrace("Onboarding" + section + " : " + ApplicationFrameworkCore.GetDurationString(), string.Empty, null, null, LogOutputFlags.None, null);
		}

		/// <summary>
		/// Days appear only when nonzero and milliseconds only when nonzero. For example, minus 1
		/// day 2 h 3 min 4.05 s gives -01.02:03:04.050, and a zero span gives 00:00:00.
		/// </summary>
		public static string ToString(TimeSpan span)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (span.Ticks < 0L)
			{
				stringBuilder.Append('-');
				span = span.Duration();
			}
			if (span.Days > 0)
			{
				stringBuilder.Append(span.Days.ToString("00")).Append('.');
			}
			stringBuilder.Append(span.Hours.ToString("00")).Append(':');
			stringBuilder.Append(span.Minutes.ToString("00")).Append(':');
			stringBuilder.Append(span.Seconds.ToString("00"));
			if (span.Milliseconds > 0)
			{
				stringBuilder.Append('.').Append(span.Milliseconds.ToString("000"));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Runs on the worker queued by Resume. The session is checked only when WaitForNextEnsure
		/// returns Online and a session ID is set; in every other case the session flags stay
		/// false.
		/// </summary>
		private void ResumeAsync()
		{
			ApplicationResumeArgs args;
			try
			{
				args = new ApplicationResumeArgs(this.lastSuspendTime, DateTime.UtcNow);
				if (ApplicationFrameworkCore.applicationStatus >= ApplicationStatus.Initialized)
				{
					ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.Resuming);
				}
				ContextContainer.OnApplicationResume();
				ThreadMultiworkerEmulator.Resume();
				// Compares the suspend duration in milliseconds with the configured threshold. For
				// example, a suspend of 90,000 ms with a threshold of 60,000 closes the
				// connections.
				if ((double)args.SuspendDuration.TotalMilliseconds > CommunicationSection.Instance.ConnectionCloseAfterSuspendMilis)
				{
					this.Reset(ResetFlags.CloseConnections);
				}
				args.NewConnectionStatus = ContextContainer.CommunicatorSettings.WaitForNextEnsure(null);
				if (args.NewConnectionStatus == ConnectionStatus.Online && StringUtil.IsNotNullOrEmpty(ContextContainer.GameContext.SessionID))
				{
					try
					{
						HttpStatusCode sessionOKResponse = ServiceUtil.GetSessionOKResponse(CommunicatorSettingsBase.Manager.ServiceEndpoint, ContextContainer.GameContext.SessionID);
						if (sessionOKResponse != HttpStatusCode.OK)
						{
							// Unauthorized marks the session as changed. If the connection is
							// Online again, the session is cleared and, once the app is at least
							// Initialized, the subclass tries to restore it.
							if (sessionOKResponse == HttpStatusCode.Unauthorized)
							{
								args.UserSessionChanged = true;
								args.NewConnectionStatus = ContextContainer.CommunicatorSettings.WaitForNextEnsure(null);
								if (args.NewConnectionStatus == ConnectionStatus.Online)
								{
									this.Reset(ResetFlags.ClearSession);
									if (ApplicationFrameworkCore.applicationStatus >= ApplicationStatus.Initialized)
									{
										args.UserSessionRestored = this.TryRestoreSessionOnResume();
									}
								}
							}
							else
							{
								// Any other non-OK answer gets one retry after the connections are
								// closed. A second answer that is neither OK nor Unauthorized
								// marks the session as changed with no attempt to restore it.
								this.Reset(ResetFlags.CloseConnections);
								args.NewConnectionStatus = ContextContainer.CommunicatorSettings.WaitForNextEnsure(null);
								if (args.NewConnectionStatus == ConnectionStatus.Online && StringUtil.IsNotNullOrEmpty(ContextContainer.GameContext.SessionID))
								{
									sessionOKResponse = ServiceUtil.GetSessionOKResponse(CommunicatorSettingsBase.Manager.ServiceEndpoint, ContextContainer.GameContext.SessionID);
									if (sessionOKResponse != HttpStatusCode.OK)
									{
										if (sessionOKResponse == HttpStatusCode.Unauthorized)
										{
											args.UserSessionChanged = true;
											args.NewConnectionStatus = ContextContainer.CommunicatorSettings.WaitForNextEnsure(null);
											if (args.NewConnectionStatus == ConnectionStatus.Online)
											{
												this.Reset(ResetFlags.ClearSession);
												if (ApplicationFrameworkCore.applicationStatus >= ApplicationStatus.Initialized)
												{
													args.UserSessionRestored = this.TryRestoreSessionOnResume();
												}
											}
										}
										else
										{
											args.UserSessionChanged = true;
										}
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Any exception during the check counts as a changed session that was not
						// restored, and the resume continues.
						args.UserSessionChanged = true;
						args.UserSessionRestored = false;
						Logger.WriteError(ex, "ApplicationFramework.ResumeAsync.RestoreSession", null, null, LogOutputFlags.None, null);
					}
				}
				CommunicatorSettingsBase.Manager.ResumeComet(false);
				InstanceProvider.Get<IServiceInvoker>().Resume();
				ContextContainer.OnApplicationResumed(args);
				try
				{
					ContextContainer.GameContext.AddTask(new ReportOpenedPushNotificationTask(DateTime.UtcNow));
				}
				catch (Exception ex2)
				{
					Logger.WriteError(ex2, "ApplicationFramework.ResumeAsync.ReportOpenedPushNotification", null, null, LogOutputFlags.None, null);
				}
				try
				{
					// OnResumed runs on the main thread and receives the filled-in args.
					Dispatcher.MainThreadExecute(delegate()
					{
						this.OnResumed(args);
					});
				}
				catch (Exception ex3)
				{
					Logger.WriteError(ex3, "ApplicationFramework.ResumeAsync.OnResume", null, null, LogOutputFlags.None, null);
				}
			}
			finally
			{
				// The finally block always runs: the status goes back to Running when it is at
				// least Initialized, and the flags are cleared under the lock. A suspend requested
				// during the resume is read there and replayed on the main thread.
				if (ApplicationFrameworkCore.applicationStatus >= ApplicationStatus.Initialized)
				{
					ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.Running);
				}
				bool suspendAgain;
				lock (this.suspendLock)
				{
					this.suspended = false;
					this.resumePending = false;
					suspendAgain = this.suspendAfterResume;
				}
				if (suspendAgain)
				{
					DispatcherX.MainThreadEnqueue(delegate()
					{
						// A Resume that runs first clears the flag, so the app is not suspended again.
						if (this.suspendAfterResume)
						{
							this.suspendAfterResume = false;
							this.Suspend();
						}
					});
				}
			}
		}

		/// <summary>
		/// Reached directly or as the connect callback, and sets Running before the subclass hook
		/// runs.
		/// </summary>
		private void StartFinished()
		{
			ApplicationFrameworkCore.ChangeApplicationStatus(ApplicationStatus.Running);
			this.OnStartFinished();
		}

		public static ApplicationStatus applicationStatus;

		/// <summary>
		/// Configuration error captured by Create and rethrown by Started.
		/// </summary>
		private Exception configEx;

		private List<Exception> pluginsEx = new List<Exception>();

		private bool suspended;

		private readonly object suspendLock = new object();

		/// <summary>
		/// Set by Resume and cleared by ResumeAsync. While it is true, a Suspend call sets
		/// suspendAfterResume instead of being dropped.
		/// </summary>
		private bool resumePending;

		private bool suspendAfterResume;

		/// <summary>
		/// Recorded in Suspend's finally block and used by ResumeAsync as the start of the suspend
		/// duration.
		/// </summary>
		private DateTime lastSuspendTime;

		public static long rootTimestamp;

		public static float rootUnitySinceStartup;
	}
}
