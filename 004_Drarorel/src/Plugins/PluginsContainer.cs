/*
 * Keeps a static, name-keyed table of plugins and drives their periodic OnTimer calls through
 * JobFactory. RegisterPlugin stores the plugin, also listing it separately if it is an
 * IApplicationAwarePlugin, and then schedules its first timer job. Each timer job calls OnTimer
 * and schedules the next one, so every plugin runs its own self-renewing chain. Suspend and Resume
 * flip a shared flag that skips OnTimer without breaking the chains, while the quitting flag ends
 * a chain at its next tick. Connection and application status changes go only to the
 * application-aware plugins.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Runtime.Instances;
using Drarorel.Runtime.Models;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Plugins {
    public class PluginsContainer {
        #region PluginContainer
        /// <summary>
        /// Delay between timer jobs; both scheduling sites raise the effective delay to at least
        /// 100 ms.
        /// </summary>
        private const long pluginIntervalMilis = 500;	//how often should plugins::OnTimer be invoked
        private static List<Drarorel.Context.IApplicationAwarePlugin> appPlugins;
        protected static SyncTable<string, IPlugin> plugins = new SyncTable<string, IPlugin>();
        protected static bool active = true;
        protected static bool quitting = false;

        static void OnScheduledPluginTimer(object o) {
            // Returning here comes before the try, so the finally never runs, no next job is
            // registered and this plugin's chain ends.
            if (quitting) {     //app is about to quit, do not register the next JOB
                return;
            }
            IPlugin plugin = o as IPlugin;
            if (plugin == null) {
                return;
            }
            try {
                // While suspended the plugin is skipped, but the finally still reschedules, so
                // ticks carry on by themselves after Resume.
                if (active) {
                    plugin.OnTimer();
                }
            } catch (Exception ex) {
                Logger.WriteError(ex, "ContextContainer.OnScheduledPluginTimer", "Error invoking OnTimer to IPlugin: " + plugin.Name);
            } finally {
                // Runs whether OnTimer succeeded or threw, so one failing call does not stop later
                // ticks; with the 500 ms constant the delay is Math.Max(100, 500) = 500 ms.
                JobFactory.Register(TimeSpan.FromMilliseconds(Math.Max(100, pluginIntervalMilis)), OnScheduledPluginTimer, (object)plugin);
            }
        }

        internal static void RegisterPlugin(IPlugin plugin, int timerHandlerOffsetMilis = 0) {
            if (plugin == null) {
                Logger.WriteWarning("ContextContainer.Register", "Trying to register null IPlugin object!");
                return;
            } else if (StringUtil.IsNullOrEmpty(plugin.Name)) {
                Logger.WriteWarning("ContextContainer.Register", "Trying to register IPlugin with no 'Name' specified!");
                return;
            }
            if (plugin is Drarorel.Context.IApplicationAwarePlugin) {
                if (appPlugins == null) {
                    appPlugins = new List<Drarorel.Context.IApplicationAwarePlugin>();
                }
                appPlugins.Add(plugin as Drarorel.Context.IApplicationAwarePlugin);
            }
            if (plugins == null) {
                plugins = new SyncTable<string, IPlugin>();
            }
            plugins.Add(plugin.Name, plugin);

			// The first delay adds the caller's offset, with negative offsets treated as zero:
			// offset 250 gives 750 ms and offset -300 gives 500 ms. Later ticks use the plain
			// interval from OnScheduledPluginTimer, so plugins registered with different offsets
			// tick at different points.
			JobFactory.Register(TimeSpan.FromMilliseconds(Math.Max(100, pluginIntervalMilis + Math.Max(0, timerHandlerOffsetMilis))), OnScheduledPluginTimer, (object)plugin);
		}

		/// <summary>
		/// Gets the plugin with the given name.
		/// Return null if plugin does not exist
		/// </summary>
		public static TPlugin GetPlugin<TPlugin>(string name) where TPlugin : IPlugin {
            // A missing or empty table and a null or empty name both yield default(TPlugin), which
            // is null for reference types.
            if (CollectionUtil.IsNullOrEmpty(plugins)) {
                return default(TPlugin);
            }
            if (StringUtil.IsNullOrEmpty(name)) {
                return default(TPlugin);
            }
            IPlugin plugin = plugins[name];
            // The stored plugin's name is compared again with the requested name before returning;
            // the cast throws InvalidCastException if the plugin found is not a TPlugin.
            return plugin != null && StringUtil.IsEquals(plugin.Name, name, true) ? (TPlugin)plugin : default(TPlugin);
        }

        internal static void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus) {
            if (CollectionUtil.IsNullOrEmpty(appPlugins)) {
                return;
            }
            // Each call sits in its own try, so a plugin that throws is logged and the remaining
            // plugins are still notified, in registration order.
            for (int i = 0; i < appPlugins.Count; ++i) {
                try {
                    appPlugins[i].OnConnectionStatusChanged(oldStatus, newStatus);
                } catch (Exception ex) {
                    Logger.WriteError(ex, "ContextContainer.OnConnectionStatusChanged", "Error invoking OnConnectionStatusChanged to IApplicationAwarePlugin: " + appPlugins[i].Name);
                }
            }
        }

        internal static void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus) {
            if (CollectionUtil.IsNullOrEmpty(appPlugins)) {
                return;
            }
            for (int i = 0; i < appPlugins.Count; ++i) {
                try {
                    appPlugins[i].OnApplicationStatusChanged(oldStatus, newStatus);
                } catch (Exception ex) {
                    Logger.WriteError(ex, "ContextContainer.OnApplicationStatusChanged", "Error invoking OnApplicationStatusChanged to IApplicationAwarePlugin: " + appPlugins[i].Name);
                }
            }
        }

        /// <summary>
        /// Only gates OnTimer; scheduled jobs keep firing and rescheduling themselves.
        /// </summary>
        internal static void Suspend() {
            PluginsContainer.active = false;
        }

        internal static void Resume() {
            PluginsContainer.active = true;
        }
        #endregion
    }
}
