/*
 * Base class for an application's runtime lifecycle, with internal steps that set up and tear down
 * the runtime and protected hooks for subclasses. Create builds the instance, event and service
 * locators and registers them with ContainerProvider; Start applies the settings gathered in an
 * ApplicationContext to the scheduler, serializer and buffer classes and schedules the app timer;
 * Started begins config listening before OnStart; Close destroys workers, jobs, counters and the
 * logger. It also routes errors to the logger and console, and hands service invoker errors to the
 * main thread while the calling thread waits for them to be resolved.
 */
namespace Drarorel.Runtime
{
    using System;
    using System.IO;

    using Drarorel.Collections;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Diagnostics;
    using Drarorel.Net;
    using Drarorel.Principal;
    using Drarorel.Runtime.Instances;
    using Drarorel.Runtime.Events;
    using Drarorel.Runtime.Models;
    using Drarorel.Runtime.Services;
    using Drarorel.Serialization;
    using Drarorel.Threading;
    using Drarorel.Utilities;
    using System.Collections.Generic;

    #region ApplicationMain
    public abstract class ApplicationMain
    {
        private int requestID;
        /// <summary>
        /// Session IDs for which a session error has already been raised; a null session ID is
        /// stored as the empty string.
        /// </summary>
        private HashSet<string> sbHandled;

        protected ApplicationMain()
        { sbHandled = new HashSet<string>(); }

        internal virtual void Create()
        {
            var instanceLocator = new Instances.InstanceLocator();

            ContainerProvider.Register<IInstanceLocator>(instanceLocator);

            // Reset must follow the registration above, since it reads the instance locator from
            // ContainerProvider; otherwise InstanceProvider would fall back to a separate new
            // locator.
            InstanceProvider.Reset();

            ContainerProvider.Register<IEventLocator>(new EventLocator());
            ContainerProvider.Register<IServiceLocator>(new ServiceLocator());

            ///Register system container.
            instanceLocator.Register<TextBuilder>();
            // Start resolves IVersionInfo from the locator and hands it to the serializer.
            instanceLocator.Register<IVersionInfo>(LocatorMode.Persisted, () => new DefaultVersionInfo());
        }

        protected internal virtual void OnCreate()
        { }

        internal virtual void Start(string uris, ApplicationContext context)
        {
            // OnPrepare runs first so a subclass can still change the context before its settings
            // are applied below.
            OnPrepare(context);

            Scheduler.DefaultInterval = context.SchedulerInterval;
            Drarorel.Serialization.Serializer.VersionInfo = context.GetInstance<IVersionInfo>();

            foreach (var s in context.CapacitySettings)
            {
                if (s.Type == typeof(BinaryStream))
                {
                    BinaryStream.DefaultCapacity = s.Default;
                    BinaryStream.MaxReusableCapacity = s.MaxReusable;
                }
                else if (s.Type == typeof(TextBuilder))
                {
                    TextBuilder.DefaultCapacity = s.Default;
                    TextBuilder.MaxReusableCapacity = s.MaxReusable;
                }
            }

            // A zero interval, allowed by SetAppTimer, means no app job; otherwise OnTimer runs on
            // an auto-reset job named "app".
            if (context.AppTimerInterval > TimeSpan.Zero)
                JobFactory.Create("app", context.AppTimerInterval, new Action<object>(delegate(object args) { OnTimer(); }), JobFlags.AutoReset);
        }

        internal virtual void Started()
        {
            ConfigUtil.AddListener(OnConfigChanged, true);

            OnStart();
        }

        protected virtual void OnPrepare(ApplicationContext context)
        { }

        protected virtual void OnStart()
        { }

        internal virtual void ConfigChanged()
        { }

        protected internal virtual void OnConfigChanged()
        { }

        protected internal virtual void OnTimer()
        { }

        internal virtual void Stop()
        { }

        protected internal virtual void OnStop()
        { }

        internal virtual void Close()
        {
            WorkerFactory.Destroy();
            JobFactory.Destroy();

            PerfCounter.Destroy();
            Logger.Destroy();
        }

        internal void SendError(Type owner, string key, string message, Exception e, bool logged = false, bool console = false)
        { OnError(new ErrorArgs(owner, key, message, logged, console, e)); }

        public virtual void OnError(ErrorArgs args)
        {
            // Logging is skipped when the sender says it already logged; console output is
            // separate and prints the message, plus the exception text when there is one.
            if (!args.Logged)
                Logger.WriteError(args.Exception, args.Key);

            if(args.Console)
                Console.WriteLine(args.Exception == null ? args.Message : args.Message + Environment.NewLine + ExceptionUtil.ToMessage(args.Exception, false));
        }

        public virtual void OnClose()
        { }

        internal void GcCollectRequire()
        {
        }

        #region Properties
        public IDispatcher Dispatcher
        { get { return InstanceProvider.TryGet<IDispatcher>(); } }

        /// <summary>
        /// Each read advances the counter through InterlockedUtil.Increment, so reading the
        /// property twice gives two IDs.
        /// </summary>
        public int NextRequestID
        { get { return Utilities.InterlockedUtil.Increment(ref requestID); } }
        #endregion

        #region Net
        public NetErrorArgs HandleServiceInvokerError(NetErrorArgs errorArgs)
        {
            // Session errors are raised once per session ID: a repeat for the same ID, or a second
            // one with a null ID, resolves false at once without calling OnNetError.
            switch (errorArgs.Status)
            {
                case ServiceErrorType.SessionRequired:
                case ServiceErrorType.SessionBad:
                    lock (sbHandled)
                    {
                        if (sbHandled.Contains(InstanceProvider.Get<IGameContext>().SessionID ?? string.Empty))
                        {
                            errorArgs.Resolve(false);
                            return errorArgs;
                        }
                        else
                            sbHandled.Add(InstanceProvider.Get<IGameContext>().SessionID ?? string.Empty);
                    }
                    break;
            }

            // The handler runs on the main thread while this thread waits for Resolve; the default
            // OnNetError resolves false, so the wait ends.
            Dispatcher.MainThreadEnqueue(delegate() { OnNetError(errorArgs); });

            errorArgs.Wait();
            return errorArgs;
        }

        protected internal virtual void OnNetError(NetErrorArgs args)
        { args.Resolve(false); }
        #endregion
    }
    #endregion
}
