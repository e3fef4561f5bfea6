/*
 * Keeps a process-wide set of contexts. Register schedules each context's OnTimer through
 * JobFactory and records the application-aware ones. The static On* methods fan application and
 * connection events out to those recorded contexts by queueing each call on the main-thread
 * dispatcher. The getters resolve shared services through InstanceProvider on every call instead
 * of holding them. Timers keep rescheduling themselves until OnApplicationStop sets the quitting
 * flag.
 */
namespace Drarorel.Context {

    using Drarorel.Context.Game;
    using Drarorel.Data.Persisted;
    using Drarorel.Diagnostics;
    using Drarorel.Framework.Net;
    using Drarorel.Net;
    using Drarorel.Runtime;
    using Drarorel.Runtime.Events;
    using Drarorel.Threading;
    using Drarorel.Utilities;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides common context for all client contexts <see cref="IContext"/> instances.
    /// </summary>
    public static class ContextContainer {

        private static readonly object syncRoot = new object();
        /// <summary>
        /// Created by the first Register of an IApplicationAwareContext. It stays null if none is
        /// registered, and the broadcast methods treat that as empty.
        /// </summary>
        private static List<IApplicationAwareContext> appContexts;
        /// <summary>
        /// Set by OnApplicationStop and never cleared. After that, every later timer tick returns
        /// without rescheduling, so every context's timer chain ends.
        /// </summary>
        private static bool quitting;

        public static IGameContext GameContext {
            get {
                return InstanceProvider.TryGet<IGameContext>();
            }
        }

        public static CommunicatorSettingsBase CommunicatorSettings {
            get {
                return InstanceProvider.Get<ICommunicatorSettings, CommunicatorSettingsBase>();
            }
        }

        public static EventConsumerBase EventConsumer {
            get {
                return InstanceProvider.Get<EventConsumerBase>();
            }
        }

        public static ISettingsManager SettingsManager {
            get {
                return InstanceProvider.Get<ISettingsManager>();
            }
        }

        private static void OnScheduledTimer(object o) {
            // Checked before the cast and the reschedule, so a tick that arrives after shutdown
            // ends its chain here.
            if (quitting) {
                return;
            }

            var ctx = o as IContext;
            if (ctx == null) {
                return;
            }

            try {
                ctx.OnTimer();
            }
            catch (Exception ex) {
                Logger.WriteError(ex, "ContextContainer.OnScheduledTimer", "Error invoking OnTimer to IContext: " + ctx.Name);
            }
            finally {
                // Rescheduling in finally keeps the timer chain alive even when OnTimer throws.
                // Each tick schedules one next tick, ctx.TimerIntervalMilis later.
                JobFactory.Register(ctx.TimerIntervalMilis, OnScheduledTimer, ctx);
            }
        }

        public static TGameContext GetGameContext<TGameContext>() where TGameContext : class, IGameContext {
            return InstanceProvider.Get<IGameContext, TGameContext>();
        }
        
        public static void Register(IContext context, int timerHandlerOffsetMilis = 0) {
            if (context == null) {
                Logger.WriteWarning("ContextContainer.Register", "Trying to register null IContext object!");
                return;
            }
            
            // Only contexts implementing IApplicationAwareContext receive the lifecycle and status
            // broadcasts, but every registered context gets a timer.
            var aware = context as IApplicationAwareContext;
            if (aware != null) {
                if (appContexts == null) {
                    appContexts = new List<IApplicationAwareContext>();
                }
                appContexts.Add(aware);
            }
            
            // Only the first tick is delayed by the offset, and a negative offset is clamped to
            // zero. The long cast keeps the sum from overflowing int. For example, interval 1000
            // with offset 1000 first fires after 2000 ms, then every 1000 ms through
            // OnScheduledTimer.
            JobFactory.Register((long)context.TimerIntervalMilis + Math.Max(0, timerHandlerOffsetMilis), OnScheduledTimer, context);
        }

        internal static void OnApplicationStart() {
            if (appContexts.IsNullOrEmpty()) {
                return;
            }

            IDispatcher dispatcher = ApplicationManager.Get<ApplicationFramework>().Dispatcher;
            for (int i = 0; i < appContexts.Count; i++) {
                try {
                    IApplicationAwareContext c = appContexts[i];
                    // Copying the element into c gives each lambda its own context; capturing i
                    // would read past the list once the loop has ended. The try/catch covers only
                    // the enqueue, because the callback itself runs later on the main thread.
                    dispatcher.MainThreadEnqueue(() => c.OnApplicationStart());
                }
                catch (Exception ex) {
                    Logger.WriteError(ex, "ContextContainer.OnApplicationStart", "Error invoking OnApplicationStart to IApplicationAwareContext: " + appContexts[i].Name);
                }
            }
        }

        internal static void OnApplicationStop() {
            // Set before the empty check, so timers stop even when no application-aware context
            // was registered.
            quitting = true;
            if (appContexts.IsNullOrEmpty()) {
                return;
            }

            IDispatcher dispatcher = ApplicationManager.Get<ApplicationFramework>().Dispatcher;
            for (int i = 0; i < appContexts.Count; i++) {
                try {
                    IApplicationAwareContext c = appContexts[i];
                    dispatcher.MainThreadEnqueue(() => c.OnApplicationStop());
                }
                catch (Exception ex) {
                    Logger.WriteError(ex, "ContextContainer.OnApplicationStop", "Error invoking OnApplicationStop to IApplicationAwareContext: " + appContexts[i].Name);
                }
            }
        }

        public static void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus) {
            if (appContexts.IsNullOrEmpty()) {
                return;
            }

            IDispatcher dispatcher = ApplicationManager.Get<ApplicationFramework>().Dispatcher;
            for (int i = 0; i < appContexts.Count; i++) {
                try {
                    IApplicationAwareContext c = appContexts[i];
                    // The captured parameters are never reassigned, so each queued call sees the
                    // status pair passed to this broadcast.
                    dispatcher.MainThreadEnqueue(() => c.OnConnectionStatusChanged(oldStatus, newStatus));
                }
                catch (Exception ex) {
                    Logger.WriteError(ex, "ContextContainer.OnConnectionStatusChanged", "Error invoking OnConnectionStatusChanged to IApplicationAwareContext: " + appContexts[i].Name);
                }
            }
        }

        public static void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus) {
            if (appContexts.IsNullOrEmpty()) {
                return;
            }

            IDispatcher dispatcher = ApplicationManager.Get<ApplicationFramework>().Dispatcher;
            for (int i = 0; i < appContexts.Count; i++) {
                try {
                    IApplicationAwareContext c = appContexts[i];
                    dispatcher.MainThreadEnqueue(() => c.OnApplicationStatusChanged(oldStatus, newStatus));
                }
                catch (Exception ex) {
                    Logger.WriteError(ex, "ContextContainer.OnApplicationStatusChanged", "Error invoking OnApplicationStatusChanged to IApplicationAwareContext: " + appContexts[i].Name);
                }
            }
        }
    }

}
