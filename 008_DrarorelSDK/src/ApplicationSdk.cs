/*
 * Sets up an abstract multiplayer application base that, while it is being constructed, fixes the
 * current game server type and editor flag and then creates the dispatcher. Create records a root
 * timestamp once, registers the provider locator, resets the provider container and registers the
 * analytics and persisted-storage provider contexts, all before the base creation runs. OnPrepare
 * then sets logging flags and registers singleton services, including one shared error-handling
 * mediator behind four interfaces and the settings storages keyed by section. Subclasses supply
 * server detection, the game context setup and restart, and may replace the text verify handler
 * and the settings providers.
 */
namespace Drarorel.SDK
{
    using System;
    using Drarorel.ClientSDK.Core;

    using Drarorel.ClientSDK.Comm;
    using Drarorel.Context.Game;
    using Drarorel.Core;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Providers;
    using Drarorel.Providers;
    using Drarorel.Runtime;
    using Drarorel.Runtime.Models;
    using Drarorel.Runtime.Providers;
    using Drarorel.Runtime.StateHandling;
    using Drarorel.SDK.Data.Persisted;
    using Drarorel.SDK.Diagnostics;
    using Drarorel.SDK.Localization.StateHandling;
    using Drarorel.SDK.Providers;
    using Drarorel.SDK.Providers.Analytics;
    using Drarorel.SDK.Providers.Localization.StateHandling;
    using Drarorel.SDK.Providers.PersistedStorage;
    using Drarorel.SDK.Providers.ProcessManager;
    using Drarorel.SDK.Runtime;
    using Drarorel.SDK.Runtime.StateHandling;
    using Drarorel.SDK.Runtime.StateHandling.ErrorHandling;
    using Drarorel.SDK.Utilities;
    using Drarorel.Utilities;

    using UnityEngine;

    using Logger = Drarorel.Diagnostics.Logger;

    public abstract class ApplicationSdk : ApplicationMultiplayer
    {
        /// <summary>
        /// DetectCurrentServer and CreateDispatcher are called from this base constructor, so a
        /// subclass's overrides run before that subclass's own constructor body has run and must
        /// not rely on its fields.
        /// </summary>
        protected ApplicationSdk() : base()
        {
            // detect the current server
            GameEnvironment.Initialize(this.DetectCurrentServer(), Application.isEditor);

            string version = Singleton<ClientVersionInfo>.Instance.Version;

            // create the dispatcher
            this.CreateDispatcher();
        }

        public abstract void RestartApplication();

        /// <summary>
        /// Its result is handed to the locator through the GameContextSetup singleton factory in
        /// OnPrepare; the lambda there does not call it itself.
        /// </summary>
        protected abstract GameContextSetup CreateGameContextSetup();

        /// <summary>
        /// Called once, from the constructor; its result goes to GameEnvironment.Initialize
        /// together with Application.isEditor.
        /// </summary>
        protected abstract GameServerType DetectCurrentServer();

        internal override void Create()
        {
            // The root timestamp and the Unity startup time are captured as a pair only while the
            // timestamp is still zero, so a later Create keeps the first pair.
            if (ApplicationFrameworkCore.rootTimestamp == 0)
            {
                ApplicationFrameworkCore.rootTimestamp = DateTime.UtcNow.Ticks;
                ApplicationFrameworkCore.rootUnitySinceStartup = Time.realtimeSinceStartup;
            }

            // initialize the container provider
            ContainerProvider.Register<IProviderInstanceLocator>(new ProviderInstanceLocator());

            // initialize the provider container
            ProviderContainer.Reset();

            // initialize the core SDK providers
            var providers = ContainerProvider.Providers.RegisterAll(AnalyticsProviderBase.CreateLocatorContext());
            // Each provider context is registered with the manager right after it is built,
            // analytics first and persisted storage second.
            ProviderManager.RegisterContext(providers.CreateInstance());
            providers = ContainerProvider.Providers.RegisterAll(PersistedStorageAccessProvider.CreateLocatorContext());
            ProviderManager.RegisterContext(providers.CreateInstance());

            // The base creation runs only after both provider contexts are registered.
            base.Create();
        }

        protected override void OnPrepare(ApplicationContext context)
        {
            // The logger flags are set before any service registration and before base.OnPrepare
            // runs.
            Logger.discardStackTrace = true;
            Logger.discardUnityLogAction = true;
            Logger.writeAsync = true;

            // Every registration here is a singleton with a factory lambda, and none of the
            // lambdas runs at this point.
            context.RegisterInstance<IClientProcessManager>(LocatorMode.Singleton, () => new ProcessManagerBase(), null);

            context.RegisterInstance<ITextVerifyHandler>(LocatorMode.Singleton, () => this.CreateTextVerifyHandler(), null);

            context.RegisterInstance<ITextStateHandler>(LocatorMode.Singleton, () => new DefaultTextStateHandler(), null);

            context.RegisterInstance<GameContextSetup>(LocatorMode.Singleton, () => this.CreateGameContextSetup(), null);

            // One mediator instance is captured by four factories, so the connectivity error,
            // startup error, connectivity state and user state services all resolve to the same
            // object.
            var errHandling = new DefaultErrorHandlingMediator();
            context.RegisterInstance<IConnectivityErrorHandler>(LocatorMode.Singleton, () => errHandling, null);
            context.RegisterInstance<IApplicationStartupErrorHandler>(LocatorMode.Singleton, () => errHandling, null);
            context.RegisterInstance<IConnectivityStateHandler>(LocatorMode.Singleton, () => errHandling, null);
            context.RegisterInstance<IUserStateHandler>(LocatorMode.Singleton, () => errHandling, null);

            // "LocalSettings" is added first, and each extra provider follows under its own
            // Section name as the key.
            context.settingsProviders.Add("LocalSettings", new LocalSettingsStorage(GameEnvironment.CurrentGameServerType));
            var settingsProviders = this.CreateSettingsProviders(GameEnvironment.CurrentGameServerType);
            // A null or empty collection from CreateSettingsProviders adds no entries.
            if (CollectionUtil.IsNotNullOrEmpty(settingsProviders))
            {
                foreach (var provider in settingsProviders)
                {
                    context.settingsProviders.Add(provider.Section, provider);
                }
            }

            base.OnPrepare(context);
        }

        internal override void Started()
        {
            base.Started();
        }

        internal override void Start(string uris, ApplicationContext context)
        {
            base.Start(uris, context);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// The four paths come from Unity's Application, and the configuration XML comes from
        /// GameEnvironment.LoadConfigFile.
        /// </summary>
        protected override void LoadConfiguration(
            out string configXml,
            out string persistedDataPath,
            out string cacheDataPath,
            out string dataPath,
            out string streamingAssetsPath)
        {
            persistedDataPath = Application.persistentDataPath;
            cacheDataPath = Application.temporaryCachePath;
            dataPath = Application.dataPath;
            streamingAssetsPath = Application.streamingAssetsPath;
            configXml = GameEnvironment.LoadConfigFile();
        }

        /// <summary>
        /// Every log message is passed on to the DebugTools console writer.
        /// </summary>
        protected override void OnWriteMessage(ClientLogMessage msg)
        {
            DebugTools.ConsoleWriteMessage(msg);
        }

        /// <summary>
        /// Subclasses can override this to register a different handler for the ITextVerifyHandler
        /// singleton.
        /// </summary>
        protected virtual ITextVerifyHandler CreateTextVerifyHandler()
        {
            return new DefaultTextVerifyHandler();
        }

        /// <summary>
        /// Does nothing by default, so an override does not need to call the base.
        /// </summary>
        protected virtual void OnGameServerTypeSwitched(TextBuilder reportBuilder)
        {
        }

        /// <summary>
        /// Returns four local storages, one for each section name, all bound to the given server
        /// type; OnPrepare adds them after "LocalSettings".
        /// </summary>
        protected internal virtual Drarorel.Collections.Collection<Drarorel.Data.Persisted.IPersistedStorageAccess> CreateSettingsProviders(GameServerType gameServerType)
        {
            var providers = new Drarorel.Collections.Collection<Drarorel.Data.Persisted.IPersistedStorageAccess>();
            providers.Add(new SDK.Data.Persisted.LocalPersistedStorage(gameServerType, "SDK_Cache"));
            providers.Add(new SDK.Data.Persisted.LocalPersistedStorage(gameServerType, "Comm"));
            providers.Add(new SDK.Data.Persisted.LocalPersistedStorage(gameServerType, "game"));
            providers.Add(new SDK.Data.Persisted.LocalPersistedStorage(gameServerType, "settings"));
            return providers;
        }
    }
}
