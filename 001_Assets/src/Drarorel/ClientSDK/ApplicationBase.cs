/*
 * Boots and runs a multiplayer game client on top of ApplicationMultiplayer, leaving message
 * boxes, restarts and connecting to subclasses. During preparation it registers the client version
 * info, a GameContextSetup built from the runtime platform, tween records and two settings
 * providers, then hands over to the base. Configuration XML comes from Resources: a local file
 * wins if present, otherwise the file for the chosen server type. Network errors are queued in
 * pendingErrors so that overlapping failures show only one dialog, and each is resolved when its
 * dialog closes, sometimes followed by a restart. The static Initialize and InitializeFramework
 * methods create the single managed application, replace any other one, and offer a retry dialog
 * if loading fails.
 */
namespace Drarorel.ClientSDK
{
    #region Using

    using Drarorel.ClientSDK.Ads;
    using Drarorel.ClientSDK.Cloud;
    using Drarorel.ClientSDK.Core;
    using Drarorel.ClientSDK.Core.Internal;
    using Drarorel.ClientSDK.Notifications;
    using Drarorel.ClientSDK.Support;
    using Drarorel.ClientSDK.Core.Tweener;
    using Drarorel.ClientSDK.Localization;
    using Drarorel.Collections;
    using Drarorel.Context.Game;
    using Drarorel.Data;
    using Drarorel.Data.Persisted;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Games;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Net;
    using Drarorel.Net.Handlers;
    using Drarorel.Net.Sockets;
    using Drarorel.Notifications;
    using Drarorel.Runtime;
    using Drarorel.Runtime.Model;
    using Drarorel.Runtime.Services;
    using Drarorel.Serialization;
    using Drarorel.Serialization.Binary;
    using Drarorel.Serialization.Json;
    using Drarorel.SocialNetworking;
    using Drarorel.Threading;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Drarorel.ClientSDK.SocialNetworking;
    using Drarorel.SDK.UI;

    #endregion

    /// <summary>
    /// Game bootstrap application.
    /// </summary>
    public abstract class ApplicationBase : ApplicationMultiplayer, IMessageBox
    {
        /// <summary>
        /// Picks the config file in LoadConfigurationFromFile when no local override exists; None
        /// and any value not listed there fall through the default branch to the Dev file.
        /// </summary>
        public enum GameServerType
        {
            None,

            Dev,

            /// <summary>
            /// Use server set up for testing.
            /// </summary>
            Test,

            /// <summary>
            /// Use live servers.
            /// </summary>
            Live
        }

        #region Static fields (private)

        /// <summary>
        /// Looked up first on every load; when this resource exists it is used whatever server type
        /// was asked for.
        /// </summary>
        private const string configLocal = "platform_local.xml";
        private const string configDev = "platform.xml";
        private const string configTest = "platform_test.xml";
        private const string configLive = "platform_live.xml";
        #endregion


        #region Instance fields (private)

        /// <summary>
        /// Passed to LoadConfiguration, so the live config is chosen unless this value is changed.
        /// </summary>
        private GameServerType currentGameServerType = GameServerType.Live;
        private readonly bool isEditor;
        /// <summary>
        /// Errors handed to OnNetError and not yet resolved; a non-empty list means a dialog is
        /// already up, so later errors skip their own message.
        /// </summary>
        private List<NetErrorArgs> pendingErrors = new List<NetErrorArgs>();
        /// <summary>
        /// Turned on by a ResetStateError; while true, every incoming error is resolved at once
        /// without retry. Only ResetAutoResolveErrors turns it off again.
        /// </summary>
        private bool autoResolveErrors;

        private GameContextSetup gameContextSetup;

        /// <summary>
        /// Maps the Unity runtime platform to the id used for the services host and
        /// GameContextSetup; platforms not in the table get "unknown" in OnPrepare.
        /// </summary>
        private readonly Dictionary<RuntimePlatform, string> platformIds = new Dictionary<RuntimePlatform, string>
                                                                               {
                                                                                   {RuntimePlatform.Android, "android"},
                                                                                   {RuntimePlatform.IPhonePlayer, "ios"},
                                                                                   {RuntimePlatform.OSXWebPlayer, "web"},
                                                                                   {RuntimePlatform.OSXEditor, "unityeditor"},
                                                                                   {RuntimePlatform.OSXDashboardPlayer, "osx"},
                                                                                   {RuntimePlatform.WindowsWebPlayer, "web"},
                                                                                   {RuntimePlatform.WindowsEditor, "unityeditor"},
                                                                                   {RuntimePlatform.WindowsPlayer, "win"},
                                                                                   {RuntimePlatform.WP8Player, "wp"},
                                                                                   {RuntimePlatform.WSAPlayerARM, "wp"},
                                                                                   {RuntimePlatform.WSAPlayerX64, "wp"},
                                                                                   {RuntimePlatform.WSAPlayerX86, "wp"}
                                                                               };
        #endregion


        public abstract void ShowMessageBox(MessageBoxArgs args);
        public abstract void RestartApplication();
        public abstract void Connect(ConnectionSetup connectionSetup);

        /// <summary>
        /// Reads the editor flag and calls CreateDispatcher, which fetches the RuntimeDispatcher
        /// singleton, before logging the SDK version and the init analytics event.
        /// </summary>
        public ApplicationBase()
        {

            isEditor = Application.isEditor;
            CreateDispatcher();

            Logger.WriteTrace("ClientSDK version: ", "1.0.5");
            AnalyticHelpers.LogInitialization("app-inited", 0L, null, true);
        }

        static ReferenceConverter _unused = new ReferenceConverter(typeof(UserPlatform));
        /// <summary>
        /// Set once InitializeFramework has loaded an app; with the same app type already loaded, a
        /// repeat call then returns true without reloading. It is shared by every app type.
        /// </summary>
        static bool initialized = false;

        #region Instance properties (public)

        public GameSetting ClientGameSetting { get; set; }
        public UserModel ClientGameUser { get; set; }
        internal Action OnConnectAction { get; set;}

        public GameServerType CurrentGameServerType
        {
            get { return currentGameServerType; }
            private set
            {
                if (currentGameServerType != value)
                {
                    currentGameServerType = value;
                }
            }
        }

        #endregion

        #region Instance methods (protected)

        /// <summary>
        /// Queues the error, picks message, retry, restart and logout from its status, then runs
        /// done either at once (no message) or when the user presses OK. done resolves the error
        /// with the chosen retry flag, drops it from the queue and restarts if asked.
        /// </summary>
        protected override void OnNetError(NetErrorArgs args)
        {
            // Taken before args is added, so it reflects only errors that were already waiting.
            var wasErrorInProgress = pendingErrors.Count > 0;
            Logger.WriteWarning("OnNetError", "Error: " + args.Status + ", wasErrorInProgress: " + wasErrorInProgress + ", autoResolveErrors: " + autoResolveErrors);

            if(autoResolveErrors)
            {
                args.Resolve(false);
                return;
            }

            // Added before the switch so the ResetStateError sweep keeps it and done can still
            // find it.
            pendingErrors.Add(args);

            string message = null;
            Dictionary<string, string> parameters = null;
            bool retry = true;
            bool restart = false;
            bool logout = false;
            MessageBoxArgs.SeverityTypes severity = MessageBoxArgs.SeverityTypes.Error;

            switch(args.Status)
            {
                // Unlisted statuses show nothing and neither retry nor restart; done resolves with
                // false right away.
                default:
                    retry = false;
                    restart = false;
                    break;
                // Resolves and drops every other pending error with no retry; this one is
                // resolved in done. No message is set, so the restart happens at once.
                case ServiceErrorType.ResetStateError:
                    retry = false;
                    restart = true;
                    autoResolveErrors = true;
                    foreach (var resetError in pendingErrors)
                    {
                        if (resetError != args)
                            resetError.Resolve(false);
                    }
                    pendingErrors.RemoveAll(e => e != args);
                    break;
                // Only the first of overlapping errors shows the session-expired text; the app
                // restarts after done.
                case ServiceErrorType.TokenExpired:
                    if (!wasErrorInProgress) message = "SDK/OnNetError/SessionExpired";
                    retry = false;
                    restart = true;
                    break;
                // Also passes logout as true to the message box.
                case ServiceErrorType.UnexpectedError:
                    if (!wasErrorInProgress) message = "SDK/OnNetError/UnexpectedError";
                    retry = false;
                    restart = true;
                    logout = true;
                    break;
                // Shows the server's detail text as Info at Information severity and retries.
                // Example: if a Timeout dialog is still open when Maintenance arrives,
                // wasErrorInProgress is true, no message is set, and done resolves this error with
                // retry true at once.
                case ServiceErrorType.Maintenance:
                    if (!wasErrorInProgress)
                    {
                        message = "SDK/OnNetError/Maintenance";
                        parameters = new Dictionary<string, string>() { { "Info", args.Details.Message } };
                    }
                    severity = MessageBoxArgs.SeverityTypes.Information;
                    retry = true;
                    restart = false;
                    logout = true;
                    break;
                // Three connection failures share one warning dialog and are retried after OK.
                case ServiceErrorType.Offline:
                case ServiceErrorType.Timeout:
                case ServiceErrorType.ConnectionLost:
                    if (!wasErrorInProgress) message = "SDK/OnNetError/Offline";
                    severity = MessageBoxArgs.SeverityTypes.Warning;
                    retry = true;
                    restart = false;
                    break;
            }

            // The Contains check guards against resolving twice. Example: a Timeout dialog is
            // open, a ResetStateError then resolves the Timeout with false and removes it; when
            // the user later presses OK, done finds it gone and skips Resolve.
            Action<string> done = (logMsg) =>
            {
                Logger.WriteWarning("OnNetError", logMsg);
                if (pendingErrors.Contains(args))
                    args.Resolve(retry);
                pendingErrors.Remove(args);
                // Restart comes after the error is resolved and removed from the queue.
                if (restart)
                    RestartApplication();

            };

            // The OK button is the only path to done here, so the error stays pending while the
            // dialog is open.
            if(message != null)
            {
                ShowMessageBox(new MessageBoxArgs(severity, message, parameters, new MessageBoxArgs.Button("SDK/General/OK"
                    , () =>
                    {
                        done("ShowMessageBox done");
                    }), logout));
            }
            else
            {
                done("No MessageBox");
            }


        }

        /// <summary>
        /// Lets errors be queued and shown again after a ResetStateError had switched auto-resolve
        /// on.
        /// </summary>
        public void ResetAutoResolveErrors()
        {
            autoResolveErrors = false;
        }

        /// <summary>
        /// Coroutine that shows the resource error with the error text as Info and yields one frame
        /// at a time until OK clears the flag, so a caller yielding on it waits for the user.
        /// </summary>
        protected IEnumerator OnResourceSystemError(string error)
        {
            Debug.Log("TestApplication OnError");
            var errorEncountered = true;

            ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, "SDK/ResourceSystem/General", new Dictionary<string, string>() { { "Info", error } }, new MessageBoxArgs.Button("SDK/General/OK", () => { errorEncountered = false; }), false));

            while (errorEncountered)
            {
                yield return null;
            }
        }
        /// <summary>
        /// Calls the generic read and write methods of both the JSON and the binary factories with
        /// empty names and empty Int16, Int32, Int64 and string collections and arrays.
        /// </summary>
        void ReferenceGenericSerializers()
        {
            using (var jsonParser = Parser.GetFactory(ContentFormat.Json) as JsonParser)
            {
                jsonParser.ReadSet<Int16>(string.Empty);
                jsonParser.ReadSet<Int32>(string.Empty);
                jsonParser.ReadSet<Int64>(string.Empty);
                jsonParser.ReadSet<string>(string.Empty);
            }
            using (var jsonBuilder = Builder.GetFactory(ContentFormat.Json) as JsonBuilder)
            {
                jsonBuilder.WriteCollectionInt16(string.Empty, new Collection<Int16>());
                jsonBuilder.WriteCollectionInt32(string.Empty, new Collection<Int32>());
                jsonBuilder.WriteCollectionInt64(string.Empty, new Collection<Int64>());
                jsonBuilder.WriteCollectionString(string.Empty, new Collection<string>());
                jsonBuilder.WriteArray(string.Empty, new Int16[] { });
                jsonBuilder.WriteArray(string.Empty, new Int32[] { });
                jsonBuilder.WriteArray(string.Empty, new Int64[] { });
                jsonBuilder.WriteArray(string.Empty, new string[] { });
            }

            using (var binaryParser = Parser.GetFactory(ContentFormat.Binary) as BinaryParser)
            {
                binaryParser.ReadSet<Int16>(string.Empty);
                binaryParser.ReadSet<Int32>(string.Empty);
                binaryParser.ReadSet<Int64>(string.Empty);
                binaryParser.ReadSet<string>(string.Empty);
            }
            using (var binaryBuilder = Builder.GetFactory(ContentFormat.Binary) as BinaryBuilder)
            {
                binaryBuilder.WriteCollectionInt16(string.Empty, new Collection<Int16>());
                binaryBuilder.WriteCollectionInt32(string.Empty, new Collection<Int32>());
                binaryBuilder.WriteCollectionInt64(string.Empty, new Collection<Int64>());
                binaryBuilder.WriteCollectionString(string.Empty, new Collection<string>());
                binaryBuilder.WriteArray(string.Empty, new Int16[] { });
                binaryBuilder.WriteArray(string.Empty, new Int32[] { });
                binaryBuilder.WriteArray(string.Empty, new Int64[] { });
                binaryBuilder.WriteArray(string.Empty, new string[] { });
            }


            // Required by new versioning functionality for use in automatic serialization
            Table<string, short, GameProduct> t1;
            Table<string, short, GameTrophy> t2;
            Table<string, short, GameAction> t3;
            TableVersionedContent<Int16, GameProduct> t4;
            TableVersionedContent<Int16, GameTrophy> t5;
            TableVersionedContent<Int16, GameAction> t6;
            VersionedContent<GameProduct> t7;
            VersionedContent<GameTrophy> t8;
            VersionedContent<GameAction> t9;
            List<Drarorel.Multiplayer.Message> t10;
            Drarorel.Data.ClientGame<CustomTable, GameProduct, GameTrophy> t11;
        }
        /// <summary>
        /// Falls back to "unknown" for unmapped platforms, so the services host becomes
        /// "unknown.drarorel.com".
        /// </summary>
        protected override void OnPrepare(ApplicationContext context)
        {
            string platformId;
            if (!platformIds.TryGetValue(Application.platform, out platformId))
                platformId = "unknown";

            context.RegisterInstance(locatorMode: LocatorMode.Static, createFunc: () => new ClientVersionInfo());
            // An Android client gets the services host "android.drarorel.com".
            gameContextSetup = new GameContextSetup(defaultLanguage: "en", servicesUrl: platformId + ".drarorel.com", platformId: platformId, version: Singleton<ClientVersionInfo>.Instance.Version);
            // Static registration hands back the same gameContextSetup instance each time.
            context.RegisterInstance(locatorMode: LocatorMode.Static, createFunc: () => gameContextSetup);
            // Transient registration builds a new AbstractTweenRecord for each request.
            context.RegisterInstance(locatorMode: LocatorMode.Transient, createFunc: () => new AbstractTweenRecord());
            context.RegisterSettingsProvider<LocalSettingsProvider>(0);
            context.RegisterSettingsProvider<CloudSettingsProvider>(2);
            base.OnPrepare(context);
        }

        protected override IGameContext CreateGameContext()
        {
            return new GameContextDefault();
        }

        protected override ISocialNetworkingManager CreateSocialNetworkingManager()
        {
            return new SocialNetworkingManager();
        }

        protected override INotificationManager CreateNotificationManager()
        {
            return new NotificationManager();
        }

        protected override IDispatcher CreateDispatcher()
        {
            RuntimeDispatcher runtimeDispatcher = Singleton<RuntimeDispatcher>.Instance;
            return runtimeDispatcher.Dispatcher;
        }
        protected override void LoadConfiguration(out string configXml, out string persistedDataPath)
        {
            ApplicationBase.LoadConfigurationFromFile(CurrentGameServerType, out configXml, out persistedDataPath);
        }

        /// <summary>
        /// persistedDataPath is always Unity's persistent data path. Example: Test with no local
        /// file loads platform_test.xml. If the chosen resource is missing, textAsset stays null
        /// and reading its text throws.
        /// </summary>
        public static void LoadConfigurationFromFile(GameServerType serverType, out string configXml, out string persistedDataPath)
        {
            persistedDataPath = Application.persistentDataPath;

            var textAsset = Resources.Load(configLocal, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                string configFile = null;
                switch (serverType)
                {
                    default:
                    case GameServerType.Dev:
                        configFile = configDev;
                        break;
                    case GameServerType.Test:
                        configFile = configTest;
                        break;
                    case GameServerType.Live:
                        configFile = configLive;
                        break;
                }

                textAsset = Resources.Load(configFile, typeof(TextAsset)) as TextAsset;
            }

            configXml = textAsset.text;
        }

        /// <summary>
        /// Sets up pausing and records the SDK and game versions as support metadata before the
        /// base start runs.
        /// </summary>
        protected override void OnStart()
        {
            PauseManager.Init();
            Singleton<Support.SupportManager>.Instance.AddMetadata("SDKVersion", "1.0.5");
            Singleton<Support.SupportManager>.Instance.AddMetadata("GameVersion", Singleton<ClientVersionInfo>.Instance.Version);
            base.OnStart();
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnResume()
        {
        }

        /// <summary>
        /// Dispatched whenever the app is about to end (due user closing process
        /// or even by the system turn off).
        /// </summary>
        public override void OnQuit()
        {
            base.OnQuit();
        }

        /// <summary>
        /// Runs the pending connect callback once, on the change to Connected; other status changes
        /// do nothing here.
        /// </summary>
        protected override void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            if (newStatus == ConnectionStatus.Connected)
            {
                if(OnConnectAction != null)
                {
                    // Cleared before the call, so a callback that sets a new OnConnectAction keeps
                    // it for the next connect and is not run twice.
                    var connectCallback = OnConnectAction;
                    OnConnectAction = null;
                    connectCallback();
                }
            }
        }

        /// <summary>
        /// Forwards to the static NotificationManager only when an INotificationManager is
        /// registered.
        /// </summary>
        protected override void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
        {
            if (InstanceProvider.TryGet<INotificationManager>() != null)
            {
                NotificationManager.Instance.OnApplicationStatusChanged(oldStatus, newStatus);
            }
        }

        /// <summary>
        /// Format slots: {0} is the newline, {1} the owner type's full name, {2} the key, {3} the
        /// exception.
        /// </summary>
        public override void OnError(ErrorArgs args)
        {
            Debug.LogError(String.Format("ApplicationLoader error from type '{1}'{0}Key:{2}Exception:{3}", Environment.NewLine, args.Owner.FullName, args.Key, args.Exception));
        }

        /// <summary>
        /// With no user, the ad-free time is DateTime.MinValue and the user counts as non-paying;
        /// any PaidTime later than MinValue marks a payer. Delays default to 10 for payers and 3
        /// for non-payers unless the game setting of the managed ApplicationBase overrides them.
        /// </summary>
        public virtual void InitAdsGuard()
        {
            DateTime adFreeTime = DateTime.MinValue;
            var isPaidUser = false;
            if (ClientGameUser != null)
            {
                adFreeTime = ClientGameUser.ProfilePrivate.AdFreeTime;
                isPaidUser = ClientGameUser.ProfilePrivate.PaidTime > DateTime.MinValue;
            }

            long adMinDelayInterval = 10;
            long adMinDelayIntervalNonPayer = 3;
            GameSetting gameSetting = ApplicationManager.Get<ApplicationBase>().ClientGameSetting;
            if (gameSetting != null)
            {
                adMinDelayInterval = gameSetting.Value.GetInt64("adsMinDelayIntervalPayerInMinutes", adMinDelayInterval);
                adMinDelayIntervalNonPayer = gameSetting.Value.GetInt64("adsMinDelayIntervalNonPayerInMinutes", adMinDelayIntervalNonPayer);
            }
            Singleton<AdsManager>.Instance.AdsGuard = new AdsGuardDefault(isPaidUser, adFreeTime, adMinDelayInterval, adMinDelayIntervalNonPayer);
        }

        protected override void OnWriteMessage(ClientLogMessage msg)
        {
            DebugTools.ConsoleWriteMessage(msg, Dispatcher);
        }

        /// <summary>
        /// In play mode clears the main and user settings through the registered manager and calls
        /// Connect(null) on the game context; outside play mode clears freshly made cloud and local
        /// providers directly.
        /// </summary>
        public static void CleanCache()
        {
            Caching.CleanCache();

            if (Application.isPlaying)
            {
                var settingsManager = InstanceProvider.TryGet<ISettingsManager>();
                if (settingsManager != null)
                {
                    settingsManager.Clear(ProviderTypes.Main);
                    settingsManager.Clear(ProviderTypes.User);
                }
                var gameContext = InstanceProvider.TryGet<IGameContext>();
                if (gameContext != null)
                {
                    gameContext.Connect(null);
                }
            }
            else
            {
                new CloudSettingsProvider().Clear();
                new LocalSettingsProvider().Clear();
            }
        }
        #endregion

        #region Static methods (internal)

        /// <summary>
        /// On failure shows an error box through whichever ApplicationBase the manager holds; Retry
        /// calls Initialize again with the same initializer, so each failure can bring another box.
        /// </summary>
        public static void Initialize<T>(Func<T> initializer = null) where T : ApplicationBase, new()
        {
            if (!InitializeFramework(initializer))
            {
                var app = ApplicationManager.Get<ApplicationBase>();
                if (app != null)
                {
                    ApplicationManager.Get<ApplicationBase>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, Singleton<TextManager>.Instance.GetText("SDK/Application/InitFail", true, null), null, new MessageBoxArgs.Button("SDK/General/Retry", () => { Initialize(initializer); }), true));
                }
            }
        }

        /// <summary>
        /// Returns true at once if an app of type T is loaded and initialized is set. Otherwise any
        /// current app is unloaded and a new one loaded. Example: called with T then with U, the T
        /// app is unloaded and a U app loaded. Any exception is logged and gives false.
        /// </summary>
        public static bool InitializeFramework<T>(Func<T> initializer = null) where T : ApplicationFramework, new()
        {
            try
            {
                // initialization can only happen once
                if (ApplicationManager.Main is T)
                {
                    // no need to show the loader again, will be reused...
                    if (initialized)
                    {
                        return true;
                    }

                    Debug.LogError("Application already initialized!");
                }

                if (ApplicationManager.Main != null)
                {
                    Debug.Log("ApplicationManager.Unload");
                    ApplicationManager.Unload();
                }

                Debug.Log("ApplicationManager.Load");
                // Use the given initializer if any, otherwise create the default instance
                T app = default(T);
                // Without an initializer the parameterless constructor is used.
                if (initializer == null)
                {
                    app = new T();
                }
                else
                {
                    app = initializer();
                }
                ApplicationManager.Load(app);


                // Set only after Load returns; an exception before this leaves the flag as it was.
                initialized = true;

                AnalyticHelpers.LogSdkAppStart("app-start", string.Empty);
            }
            catch (Exception ex)
            {
                Logger.UnityLogAction.Invoke("ApplicationBase.Initialize ERROR!! msg: " + ex.Message + Environment.NewLine + "stack: " + ex.StackTrace);
                Logger.WriteError(ex, "Main.Init");
                return false;
            }

            Logger.UnityLogAction.Invoke("ApplicationBase.Initialize finished.");

            return true;
        }

        private static void UnityLogAction(string s)
        {
            Debug.Log(s);
        }

        #endregion
    }
}
