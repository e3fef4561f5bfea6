/*
 * Application root that builds, starts and tears down the SDK application through its base class
 * lifecycle hooks. Static Initialize and InitializeFramework load a single instance into
 * ApplicationManager, unloading any earlier Main first, and Initialize offers a retry message box
 * when loading fails. The instance registers tween, message box and connect-error services in
 * OnPrepare, starts the provider runtime and pause handling in OnStart, and builds the game
 * context setup from platform, version and optional device info. Unity log messages are forwarded
 * into Logger, pause and resume map to Suspend and Resume, and connection changes go to the
 * connectivity handler and then to the static OnConnectionStatusChange event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Assets.ClientSDK.SocialNetworking.Facebook;
using Drarorel;
using Drarorel.ClientSDK;
using Drarorel.ClientSDK.Comm;
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Collections;
using Drarorel.Context.Game;
using Drarorel.Core;
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Providers;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.SDK;
using ClientVersionInfo = Drarorel.SDK.ClientVersionInfo;
using Drarorel.SDK.Runtime;
using Drarorel.SDK.Runtime.StateHandling;
using Drarorel.SDK.Runtime.StateHandling.ErrorHandling;
using Drarorel.SDK.Caching;
using Drarorel.SDK.Utilities;
using Drarorel.SDK.UI;
using Drarorel.SDK.Providers;
using Drarorel.SDK.Providers.Models;
using Drarorel.SDK.Providers.Analytics;
using Drarorel.SDK.Providers.Device;
using Drarorel.SDK.Providers.SocialNetworking;
using Drarorel.SDK.Providers.SocialNetworking.Facebook;
using Drarorel.Providers.Models;
using Drarorel.Serialization;
using Drarorel.Serialization.Json;
using Drarorel.Serialization.Binary;
using Drarorel.Context;
using Drarorel.Threading;
using UnityEngine.SceneManagement;

namespace Assets.ClientSDK
{
    /// <summary>
    /// The application wrapper which handles dispatching.
    /// </summary>
    public abstract class ApplicationBase : ApplicationSdk
    {
        /// <summary>
        /// Set true only after ApplicationManager.Load returns for the current Main, and reset to
        /// false before each reload, so a load that throws is redone in full on the next call.
        /// </summary>
        private static bool initialized;
        /// <summary>
        /// Backing delegate for OnConnectionStatusChange, shared by all instances and invoked from
        /// OnConnectionStatusChanged.
        /// </summary>
        private static Action<ConnectionStatus, ConnectionStatus> onConnectionStatusChange;
        private static ReferenceConverter _unused = new ReferenceConverter(typeof(UserPlatform));

        /// <summary>
        /// Static event raised with the old and new status, after the connectivity handler has seen
        /// the change.
        /// </summary>
        public static event Action<ConnectionStatus, ConnectionStatus> OnConnectionStatusChange
        {
            // Synchronized on a static accessor locks on the type, so concurrent add and remove
            // calls cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onConnectionStatusChange += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onConnectionStatusChange -= value; }
        }

        /// <summary>
        /// Initializes a single application instance.
        /// </summary>
        /// <typeparam name="T">Type of the application to load.</typeparam>
        /// <param name="initializer">Custom application instance initializer.</param>
        public static void Initialize<T>(Func<T> initializer = default(Func<T>)) where T : ApplicationBase, new()
        {
            // On failure a retry box is shown only if a message box provider can be found; without
            // one the failure is left in the logs written by InitializeFramework.
            if (!InitializeFramework<T>(initializer))
            {
                var msgBox = InstanceProvider.TryGet<IMessageBoxProvider>();
                if (msgBox != null)
                {
                    var error = "Application initialization failed.";
                    // Retry calls Initialize again with the same initializer, so each further
                    // failure can show a new box.
                    msgBox.ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, error, null, new MessageBoxArgs.Button("SDK/General/Retry", () => Initialize<T>(initializer)), true, false)
                    );
                }
            }
        }
        
        /// <summary>
        /// Initializes a single application instance.
        /// </summary>
        /// <typeparam name="T">Type of the application to load.</typeparam>
        /// <param name="initializer">Custom application instance initializer.</param>
        public static bool InitializeFramework<T>(Func<T> initializer = default(Func<T>)) where T : ApplicationFrameworkCore, new()
        {
            try
            {
                // When Main is already of type T it returns at once if loaded; otherwise it logs
                // an error and falls through to unload and load again.
                if (ApplicationManager.Main is T)
                {
                    if (initialized)
                    {
                        return true;
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Application already initialized!");
                    }
                }
                // Cleared before unloading so that a throw anywhere below leaves the framework
                // marked as not loaded.
                initialized = false;
                if (ApplicationManager.Main != null) // Protection from prefab deployment with uninitialized Main object, which is causing weird bugs and editor crashes
                {
                    UnityEngine.Debug.Log("ApplicationManager.Unload");
                    ApplicationManager.Unload();
                }
                Logger.WriteDebug("ApplicationManager.Load");
                // Finaly create and load new instance.
                var application = (initializer != null) ? initializer() : new T();
                ApplicationManager.Load<T>(application);
                // Set before the analytics call, so if that call throws the method returns false
                // while initialized stays true, and a later call with Main still of type T returns
                // true without reloading.
                initialized = true;

                ProviderContainer.Get<AnalyticsProviderBase>().LogSdkAppStart("app-start", Singleton<ClientVersionInfo>.Instance.VersionWithBuildNumber);
            }
            catch (Exception e)
            {
                // Any exception from unload, creation, load or the analytics call ends here and is
                // reported to both the Unity log and Logger.
                UnityEngine.Debug.Log("ApplicationBase.Initialize ERROR!! msg: " + e.Message + Environment.NewLine + "stack: " + e.StackTrace);
                Logger.WriteError(e, "Main.Init");
                return false;
            }
            Drarorel.Diagnostics.Logger.UnityLogAction("ApplicationBase.Initialize finished.");
            return true;
        }

        /// <summary>
        /// Application base instance to initialize singleton instances.
        /// </summary>
        protected ApplicationBase()
        {
            // Turns off Unity stack traces and raises the Unity logger filter so only errors pass
            // it.
            UnityEngine.Application.stackTraceLogType = UnityEngine.StackTraceLogType.None;
            if (UnityEngine.Debug.logger != null)
            {
                UnityEngine.Debug.logger.filterLogType = UnityEngine.LogType.Error;
            }
            Drarorel.Diagnostics.Logger.WriteEvent(0, "app-inited", "sdk", DateTime.UtcNow, DateTime.MinValue, "system", "onboarding", null, 0, ApplicationFrameworkCore.RealtimeSinceStartup, 0L, 0L, null, null, null, null);
            // logMessageReceivedThreaded can call OnLogMessageReceived from any thread, not only
            // the main thread.
            UnityEngine.Application.logMessageReceivedThreaded += OnLogMessageReceived;
        }

        #region ApplicationBase


        /// <summary>
        /// Subclasses supply the message box service; OnPrepare registers it as a shared instance
        /// through this factory.
        /// </summary>
        protected abstract IMessageBoxProvider CreateMessageBoxProvider();

        protected override void OnPrepare(ApplicationContext context)
        {
            context.RegisterInstance(location: LocatorMode.Local, instanceFactory: () => new AbstractTweenRecord());
            context.RegisterInstance(location: LocatorMode.Shared, instanceFactory: () => CreateMessageBoxProvider());
            // Created once outside the factory, so every lookup of IUserConnectErrorHandler yields
            // this same instance.
            var userErrHandling = new DefaultUserConnectErrorHandler();
            context.RegisterInstance<IUserConnectErrorHandler>(LocatorMode.Shared, () => userErrHandling);

            // Base preparation runs after these registrations are in place.
            base.OnPrepare(context);
        }

        protected override void OnStart()
        {
            // The provider runtime starts first, with SDK settings for the current platform id and
            // whether the player is running, before pause handling and the started notification.
            ProviderManager.InitializeRuntime(GameEnvironment.GetSDKSettings(GameEnvironment.GetCurrentDrarorelPlatformId(), true), UnityEngine.Application.isPlaying, GameEnvironment.GetCurrentDrarorelPlatformType());

            PauseManager.Init();
            // Pause and resume from PauseManager drive Suspend and Resume through the two handlers
            // below.
            PauseManager.OnPaused += HandleOnPause;
            PauseManager.OnResumed += HandleOnResume;

            ProviderManager.OnApplicationStarted();

            // Base start runs last, after providers have been told the application started.
            base.OnStart();
        }

        protected override void OnRegisterPlugins(ApplicationContext context)
        {
            // Registers the Facebook plugin wrapper under IFacebookPlugin.
            context.RegisterPlugin<IFacebookPlugin, FacebookPluginWrap>(new FacebookPluginWrap());
        }

        public override void OnQuit()
        {
            // The provider runtime is torn down before the base quit logic runs.
            ProviderManager.DeinitilizeRuntime();
            base.OnQuit();
        }

        protected override IDispatcher CreateDispatcher()
        {
            // Uses the dispatcher owned by the RuntimeDispatcher singleton rather than creating a
            // new one.
            return Singleton<RuntimeDispatcher>.Instance.Dispatcher;
        }

        protected override IGameContext CreateGameContext()
        {
            return new GameContextDefault();
        }

        protected override GameContextSetup CreateGameContextSetup()
        {
            var drarorelPlatformIdentifier = GameEnvironment.GetCurrentDrarorelPlatformId();
            CustomTable deviceInfo = null;
            try
            {
                // Device info is optional: no device provider, a null result, a runtime error or an
                // exception leaves DeviceInfo null and startup goes on.
                var result = ProviderContainer.TryGet<DeviceProviderBase>()?.GetDeviceInfo();
                if (result != null)
                {
                    if (result.HasRuntimeError)
                    {
                        Logger.WriteWarning("ApplicationBase.CreateGameContextSetup.GetDeviceInfo", result.RuntimeError.Message);
                    }
                    else
                    {
                        deviceInfo = result.Result;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteError(e, "ApplicationBase.CreateGameContextSetup");
            }

            // The host is the platform id followed by ".games.example", so an id of "web" gives
            // "web.games.example"; language is fixed to "en" and the platform type enum is stored
            // as a byte.
            return new GameContextSetup("en", $"{drarorelPlatformIdentifier}{".games.example"}", null,
                drarorelPlatformIdentifier, Singleton<ClientVersionInfo>.Instance.Version, (byte)GameEnvironment.GetCurrentDrarorelPlatformType()) { DeviceInfo = deviceInfo };
        }

        protected override GameServerType DetectCurrentServer()
        {
            return BuildConfig.GameServer;
        }

        protected override void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            // The connectivity handler sees the change before subscribers of the static event;
            // Helpers.Dispatch passes both statuses on.
            InstanceProvider.Get<IConnectivityStateHandler>().OnConnectionStatusChanged(oldStatus, newStatus);
            Helpers.Dispatch(onConnectionStatusChange, oldStatus, newStatus);
        }

        // That is called when status of ApplicationLoader is changed.
        protected override void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
        {
        }

        public override void OnError(ErrorArgs args)
        {
            // Loader errors are only written to the Unity error log, with the owner type, key and
            // exception.
            UnityEngine.Debug.LogError("ApplicationLoader error from type '" + args.Owner.FullName + "'" + Environment.NewLine + "Key:" + args.Key + "Exception:" + args.Exception);
        }

        protected override void OnStartFinished()
        {
            // Logged once base start finishes and sent to every analytics destination, unlike the
            // app-start call, which names no destination.
            ProviderContainer.Get<AnalyticsProviderBase>().LogSdkAppStart("sdk-ready", "2.1.0", AnalyticsProviderDestination.All);
        }

        #endregion

        #region static method
        private static void UnityLogAction(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        #endregion
        private void OnLogMessageReceived(string condition, string stackTrace, UnityEngine.LogType type)
        {
            // Messages ending in two no-break spaces are dropped here and not forwarded to Logger.
            if (condition.EndsWith("\u00A0\u00A0"))
            {
                return;
            }
            var logName = "UnityLog";
            // Unity log types are mapped to Logger levels; any level without its own case is
            // written as Trace.
            var drarorelLogType = Helpers.ToDrarorelLogType(type);
            switch (drarorelLogType)
            {
                case LogMessageType.Debug:
                    // Each level is written with the Display output flag, under the log name
                    // "UnityLog".
                    Logger.WriteDebug(logName, condition, stackTrace, null, LogOutputFlags.Display);
                    break;
                case LogMessageType.Error:
                    Logger.WriteError(logName, condition, stackTrace, null, LogOutputFlags.Display);
                    break;
                case LogMessageType.Trace:
                    Logger.WriteTrace(logName, condition, stackTrace, null, LogOutputFlags.Display);
                    break;
                case LogMessageType.Warning:
                    Logger.WriteWarning(logName, condition, stackTrace, null, LogOutputFlags.Display);
                    break;
                default:
                    Logger.WriteTrace(logName, condition, stackTrace, null, LogOutputFlags.Display);
                    break;
            }
        }

        private void HandleOnPause()
        {
            // Pausing suspends the application without refreshing any state.
            Suspend();
        }

        private void HandleOnResume()
        {
            try
            {
                // Refreshes device info in the shared GameContextSetup before resuming; a missing
                // provider is logged as a warning, a runtime error as an error.
                if (ProviderContainer.TryGet<DeviceProviderBase>() != null)
                {
                    var result = ProviderContainer.TryGet<DeviceProviderBase>().GetDeviceInfo();
                    if (result != null)
                    {
                        if (result.HasRuntimeError)
                        {
                            Logger.WriteError("ApplicationBase.HandleOnResume.GetDeviceInfo", result.RuntimeError.Message);
                        }
                        else
                        {
                            InstanceProvider.Get<GameContextSetup>().DeviceInfo = result.Result;
                        }
                    }
                }
                else
                {
                    Logger.WriteWarning("ApplicationBase.HandleOnResume", "DeviceProviderBase not found in provider container");
                }

            }
            catch (Exception e)
            {
                Logger.WriteError(e, "ApplicationBase.HandleOnResume");
            }
            // Resume runs even when the device refresh fails or throws.
            Resume();
        }
#pragma warning disable
        private void ReferenceGenericSerializers()
        {
            using (var jsonParser = Parser.GetFactory(ContentFormat.Json) as JsonParser)
            {
                jsonParser.ReadSet<short>(string.Empty);
                jsonParser.ReadSet<int>(string.Empty);
                jsonParser.ReadSet<long>(string.Empty);
                jsonParser.ReadSet<string>(string.Empty);
            }

            using (var jsonBuilder = Builder.GetFactory(ContentFormat.Json) as JsonBuilder)
            {
                jsonBuilder.WriteCollectionInt16(string.Empty, new Drarorel.Collections.Collection<short>());
                jsonBuilder.WriteCollectionInt32(string.Empty, new Drarorel.Collections.Collection<int>());
                jsonBuilder.WriteCollectionInt64(string.Empty, new Drarorel.Collections.Collection<long>());
                jsonBuilder.WriteCollectionString(string.Empty, new Drarorel.Collections.Collection<string>());

                jsonBuilder.WriteArray(string.Empty, new short[0]);
                jsonBuilder.WriteArray(string.Empty, new int[0]);
                jsonBuilder.WriteArray(string.Empty, new long[0]);
                jsonBuilder.WriteArray(string.Empty, new string[0]);
            }

            using (var parser = Parser.GetFactory(ContentFormat.Binary) as BinaryParser)
            {
                parser.ReadSet<short>(string.Empty);
                parser.ReadSet<int>(string.Empty);
                parser.ReadSet<long>(string.Empty);
                parser.ReadSet<string>(string.Empty);
            }

            using (var builder = Builder.GetFactory(ContentFormat.Binary) as BinaryBuilder)
            {
                builder.WriteCollectionInt16(string.Empty, new Drarorel.Collections.Collection<short>());
                builder.WriteCollectionInt32(string.Empty, new Drarorel.Collections.Collection<int>());
                builder.WriteCollectionInt64(string.Empty, new Drarorel.Collections.Collection<long>());
                builder.WriteCollectionString(string.Empty, new Drarorel.Collections.Collection<string>());

                builder.WriteArray(string.Empty, new short[0]);
                builder.WriteArray(string.Empty, new int[0]);
                builder.WriteArray(string.Empty, new long[0]);
                builder.WriteArray(string.Empty, new string[0]);
            }
        }
    }
}
