/*
 * Finds every concrete IProvider class in the loaded assemblies by reflection and reads its
 * provider attributes into per-type settings. InitializeRuntime then activates the implementations
 * held by the parsed setup and registers each one in ContainerProvider.Providers under its own
 * type, its interface types and its aliases. The parsed setup is kept in currentSetup, which also
 * limits InitializeRuntime to one run until DeinitilizeRuntime clears it. Activated providers are
 * sorted into five listener lists by the event interfaces they implement. The internal On...
 * methods pass each event to the matching list by queuing one callback per provider on the
 * main-thread dispatcher, and SDK settings that arrive with game data are reparsed and pushed to
 * live instances through UpdateSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarorel.Runtime;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Core;
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Runtime.Providers;
using Drarorel.Runtime.Models;
using Drarorel.Threading;
using Drarorel.Utilities;
using Drarorel.SDK.Providers;
using Drarorel.Providers;
using Drarorel.Principal;
using PlatformType = Drarorel.Principal.PlatformType;
using Drarorel.Collections;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Multiplayer.Payments.Events;
using Drarorel.Multiplayer.Games.Events;
using Drarorel.Multiplayer.Channels.Events;

namespace Drarorel.Multiplayer.Providers
{
    /// <summary>
    /// Provider manager for SDK.
    /// </summary>
    public static class ProviderManager
    {
        /// <summary>
        /// Event raised when runtime providers have been registered.
        /// </summary>
        public static event Action OnProvidersRegistered;

        #region Constants
        /// <summary>
        /// Public section-name constants for callers. InitializeRuntime does not check sections
        /// against this list; it copies whatever section key the parsed setup holds onto each
        /// locator context.
        /// </summary>
        public const string PROVIDER_SECTION_PROCESS_INFO = "ProcessInfo";
        public const string PROVIDER_SECTION_LOCALIZATION = "Localization";
        public const string PROVIDER_SECTION_RESOURCES = "ResourceSystem";
        public const string PROVIDER_SECTION_CRASHER = "Crasher";
        public const string PROVIDER_SECTION_SUPPORT = "Support";
        public const string PROVIDER_SECTION_ADS = "Ads";
        public const string PROVIDER_SECTION_ADS_GUARD = "AdsGuard";
        public const string PROVIDER_SECTION_STORE = "Store";
        public const string PROVIDER_SECTION_ANALYTICS = "Analytics";
        public const string PROVIDER_SECTION_SOCIAL_NETWORKING = "SocialNetworking";
        public const string PROVIDER_SECTION_CACHING = "Caching";
        public const string PROVIDER_SECTION_PERSISTED_STORAGE = "PersistedStorage";
        #endregion

        #region Private Fields

        /// <summary>
        /// Setup parsed by InitializeRuntime, null before that call and after DeinitilizeRuntime.
        /// OnApplicationStarted returns early while it is null and InitializeRuntime returns early
        /// while it is set. DispatchSettingsUpdate reads its IsApplicationPlaying and PlatformType
        /// so later settings are parsed with the same flags.
        /// </summary>
        private static ProvidersSetup currentSetup;

        /// <summary>
        /// Maps an attribute's exact runtime type to the handler that copies it into a
        /// ProviderImplementationSettings. GetProviders looks up attribute.GetType(), so an
        /// attribute subclass that is not listed here is ignored, and the bool a handler returns is
        /// never read.
        /// </summary>
        private static SyncTable<Type, Func<ProvidersSetup.ProviderImplementationSettings, object, bool>> attributeHandlersTable;

        private static HashSet<string> excludedDlls;

        /// <summary>
        /// Listener lists filled by RegisterContext, one per event interface; a provider that
        /// implements several interfaces sits in several lists. They are created once in the static
        /// constructor and DeinitilizeRuntime only clears them, so the event methods never find
        /// them null.
        /// </summary>
        private static List<IUserAwareProvider> userAwareProviders;
        private static List<IGameAwareProvider> gameAwareProviders;
        private static List<IApplicationChangeEventRoutedProvider> appEventwareProviders;
        private static List<IUserChangeEventRoutedProvider> userEventAwareProviders;
        private static List<IPaymentEventRoutedProvider> paymentAwareProviders;
        #endregion

        #region Attribute Handlers

        /// <summary>
        /// Log tag used for the missing-settings warning in InitializeRuntime; the other log calls
        /// in this class pass their own method-name tags.
        /// </summary>
        private const string TAG = "ProviderHelper";

        private const string SdkNamespace = "Drarorel.ClientSDK";

        private const string keyEnableInRuntime = "enableInRuntime";
        private const string keyIncludeInBuild = "includeInBuild";

        private const string keyProviderSettings = "settings";

        // These will be validated and set from external settings objects.
        private static List<Type> defaultProviderList = new List<Type>();

        private static bool skipInit = false;

        /// <summary>
        /// Runs before any static member is first used, so the listener lists and the attribute
        /// handler table exist before InitializeRuntime, RegisterContext or any event method reads
        /// them.
        /// </summary>
        static ProviderManager()
        {
            // Cache ignored dlls.
            excludedDlls = new HashSet<string>();
            excludedDlls.Add("UnityScript.Lang.dll");
            excludedDlls.Add("Boo.Lang.Parser.dll");
            excludedDlls.Add("Boo.Lang.dll");
            excludedDlls.Add("Boo.Lang.Compiler.dll");
            excludedDlls.Add("Mono.Cecil.dll");
            excludedDlls.Add("nunit.core.dll");
            excludedDlls.Add("Unity.IvyParser.dll");
            excludedDlls.Add("System.Xml.Linq.dll");
            excludedDlls.Add("Unity.DataContract.dll");
            excludedDlls.Add("Unity.SerializationLogic.dll");
            excludedDlls.Add("UnityEditor.TreeEditor.dll");
            excludedDlls.Add("UnityEditor.Networking.dll");
            excludedDlls.Add("UnityEditor.UI.dll");
            excludedDlls.Add("UnityEngine.Networking.dll");
            excludedDlls.Add("UnityEngine.UI.dll");

            excludedDlls.Add("nunit.framework.dll");
            excludedDlls.Add("Mono.Security.dll");
            excludedDlls.Add("System.Xml.dll");
            excludedDlls.Add("System.Configuration.dll");
            excludedDlls.Add("System.dll");
            excludedDlls.Add("System.Core.dll");
            excludedDlls.Add("mscorlib.dll");

            excludedDlls.Add("Unity.Locator.dll");
            excludedDlls.Add("UnityEditor.dll");
            excludedDlls.Add("UnityEngine.dll");
            excludedDlls.Add("nunit.core.interfaces.dll");
            excludedDlls.Add("ICSharpCode.NRefactory.dll");
            excludedDlls.Add("UnityScript.dll");
            excludedDlls.Add("P31RestKit.dll");
            excludedDlls.Add("I18N.West.dll");
            excludedDlls.Add("I18N.dll");

            userAwareProviders = new List<IUserAwareProvider>();
            gameAwareProviders = new List<IGameAwareProvider>();
            appEventwareProviders = new List<IApplicationChangeEventRoutedProvider>();
            userEventAwareProviders = new List<IUserChangeEventRoutedProvider>();
            paymentAwareProviders = new List<IPaymentEventRoutedProvider>();

            // populate handlers.
            attributeHandlersTable = new SyncTable<Type, Func<ProvidersSetup.ProviderImplementationSettings, object, bool>>
            {
                { typeof(ProviderAttribute), HandleAttribute_Provider },
                { typeof(ProviderRegistrationAttribute), HandleAttribute_ProviderRegistration },
                { typeof(ProviderDefaultAttribute), HandleAttribute_ProviderDefault },
                { typeof(ProviderEditorAttribute), HandleAttribute_ProviderEditor },
            };
        }

        /// <summary>
        /// Copies the attribute's section, settings key, forced initialization timing, mandatory
        /// flag and platforms into the settings. Setting hasProviderAttribute is what lets
        /// GetProviders keep the type at all. It returns false only for an object that is not a
        /// ProviderAttribute, which cannot happen through GetProviders because the table is keyed
        /// by that exact type.
        /// </summary>
        static bool HandleAttribute_Provider(ProvidersSetup.ProviderImplementationSettings initData, object attribute)
        {
            var attr = attribute as ProviderAttribute;
            if (attr == null)
                return false;

            initData.hasProviderAttribute = true;
            initData.settingsKey_providerSection = attr.SettingsSection;
            initData.settingsKey_providerImplementation = attr.SettingsKey;
            initData.forceInitType = attr.ForceInitializationType;
            initData.mandatory = attr.Mandatory;
            // Platforms are appended to providerSpecificPlatforms; a null or empty array adds
            // nothing and leaves the list as it was.
            if (CollectionUtil.IsNotNullOrEmpty(attr.SpecificForPlatforms))
            {
                for (int i = 0; i < attr.SpecificForPlatforms.Length; i++)
                {
                    initData.providerSpecificPlatforms.Add(attr.SpecificForPlatforms[i]);
                }
            }

            return true;
        }

        /// <summary>
        /// Appends alias types and interface types. GetProviders drops any type that ends up with
        /// both lists empty, so this attribute is required for a provider to be kept. Null or empty
        /// arrays add nothing.
        /// </summary>
        static bool HandleAttribute_ProviderRegistration(ProvidersSetup.ProviderImplementationSettings initData, object attribute)
        {
            var attr = attribute as ProviderRegistrationAttribute;
            if (attr == null)
                return false;

            if (CollectionUtil.IsNotNullOrEmpty(attr.AliasTypes))
            {
                for (int i = 0; i < attr.AliasTypes.Length; i++)
                {
                    initData.aliasTypes.Add(attr.AliasTypes[i]);
                }
            }

            if (CollectionUtil.IsNotNullOrEmpty(attr.InterfaceTypes))
            {
                for (int i = 0; i < attr.InterfaceTypes.Length; i++)
                {
                    initData.providerInterfaceTypes.Add(attr.InterfaceTypes[i]);
                }
            }

            return true;
        }

        /// <summary>
        /// The target type comes from ProviderDefaultAttribute.GetDefaultImplementationOfType
        /// rather than a cast here, and whatever that returns, null included, overwrites
        /// defaultForType.
        /// </summary>
        static bool HandleAttribute_ProviderDefault(ProvidersSetup.ProviderImplementationSettings initData, object attribute)
        {
            Type defaultForType = ProviderDefaultAttribute.GetDefaultImplementationOfType(attribute);
            initData.defaultForType = defaultForType;
            return true;
        }

        /// <summary>
        /// Only marks the implementation as editor-related; none of the attribute's contents are
        /// read.
        /// </summary>
        static bool HandleAttribute_ProviderEditor(ProvidersSetup.ProviderImplementationSettings initData, object attribute)
        {
            initData.editor = true;
            return true;
        }
        #endregion

        /// <summary>
        /// Starts only the providers marked OnApplicationStarted. A provider with no singleton yet
        /// is created through its context. One that already has a singleton gets Init again with
        /// its local settings. Does nothing before InitializeRuntime. A provider whose activation
        /// failed has no context and is skipped.
        /// </summary>
        public static void OnApplicationStarted()
        {
            if (currentSetup == null)
                return;

            foreach (var section in currentSetup.SectionRegistrations)
            {
                // Init only force init providers.
                foreach (var implementation in section.Value)
                {
                    // Context is null when ActivateProvider failed. It is also null for
                    // OnApplicationCreate implementations, because InitializeRuntime gives them no
                    // context. Providers marked Asynchronous are handled here the same way as
                    // OnApplicationStarted, synchronously inside this loop.
                    if (implementation.Context != null
                        && (implementation.forceInitType == ProviderForceInitializationType.OnApplicationStarted
                        || implementation.forceInitType == ProviderForceInitializationType.Asynchronous))
                    {
                        if (implementation.Context.Singleton == null)
                        {
                            implementation.Context.CreateInstance();
                        }
                        else
                        {
                            // Init is called on implementation.Instance, the object
                            // ActivateProvider built during InitializeRuntime. The settings passed
                            // are the localSettings that InitializeRuntime copied onto the context
                            // from the same implementation.
                            implementation.Instance.Init(implementation.Context.localSettings);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each provider's callback is queued on the main thread. The loop variable is copied into
        /// provider so every closure keeps its own provider. The try/catch guards only the enqueue; an
        /// exception thrown inside the callback happens later on the main thread and is not caught
        /// here.
        /// </summary>
        internal static void OnUserConnected(UserModel user, ConnectionSetup connectionSetup, GameContextSetup gameContextSetup)
        {
            // Returns before touching ApplicationManager when no provider listens. Events that
            // fire before registration or after DeinitilizeRuntime therefore never look up the
            // dispatcher.
            if (CollectionUtil.IsNullOrEmpty(userAwareProviders))
                return;

            // The dispatcher is looked up on every event, so ApplicationManager must hold an
            // ApplicationFrameworkCore whenever at least one listener is registered.
            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(userAwareProviders))
            {
                for (int i = 0; i < userAwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = userAwareProviders[i];
                        // The lambda captures the arguments. Where they are mutable objects, each
                        // callback sees their state when it runs on the main thread, which can be
                        // after this method has returned.
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnUserConnected(user, connectionSetup, gameContextSetup);
                        });
                    }
                    catch (Exception e)
                    {
                        Drarorel.Diagnostics.Logger.WriteError(e, "ProviderManager.OnUserConnected", "Error invoking OnUserConnected to IUserAwareProvider: " + userAwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Same queued pass over the user-aware list as OnUserConnected, passing only the user.
        /// Callbacks are queued in list order, which is the order in which RegisterContext received
        /// the providers.
        /// </summary>
        internal static void OnUserDisconnected(UserModel user)
        {
            if (CollectionUtil.IsNullOrEmpty(userAwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(userAwareProviders))
            {
                for (int i = 0; i < userAwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = userAwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnUserDisconnected(user);
                        });                        
                    }
                    catch (Exception e)
                    {
                        Drarorel.Diagnostics.Logger.WriteError(e, "ProviderManager.OnUserDisconnected", "Error invoking OnUserDisconnected to IUserAwareProvider: " + userAwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Same queued pass over the user-aware list, forwarding friendIDs unchanged. A null or
        /// empty collection is still forwarded, because only the listener list is checked.
        /// </summary>
        internal static void OnFriendsUpdated(Collection<long> friendIDs)
        {
            if (CollectionUtil.IsNullOrEmpty(userAwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(userAwareProviders))
            {
                for (int i = 0; i < userAwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = userAwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnFriendsUpdated(friendIDs);
                        });                        
                    }
                    catch (Exception e)
                    {
                        Drarorel.Diagnostics.Logger.WriteError(e, "ProviderManager.OnFriendsUpdated", "Error invoking OnFriendsUpdated to IUserAwareProvider: " + userAwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Works in two steps. First, when the game carries settings with a non-empty SDK table,
        /// the table is cached in local settings and applied to live providers synchronously on the
        /// calling thread. Then OnGameReceived is queued on the main thread for each game-aware
        /// provider. The settings step runs even when no provider is game-aware, and a null game
        /// skips it but is still forwarded.
        /// </summary>
        internal static void OnGameReceived(IClientGame game)
        {
            // Check SDK settings update.
            if (game != null && game.Setting != null)
            {
                // Cache the last received settings.
                var settings = game.Setting.Value ?? CustomTable.Empty;                
                // A null Value falls back to CustomTable.Empty, so GetTable is never called on
                // null.
                var cachedSettings = settings.GetTable("SDK");

                if (CustomTable.IsNotNullOrEmpty(cachedSettings))
                {
                    // Stored in the SDK_Cache group under the key providerSettings. Each received
                    // game that has SDK settings adds this entry again, and LocalSettings decides
                    // what Add does with a key that already exists.
                    ContextContainer.LocalSettings.Add("SDK_Cache", "providerSettings", cachedSettings);
                    // Runs before any provider callback is queued, so game-aware providers already
                    // hold the new settings when OnGameReceived reaches them on the main thread.
                    DispatchSettingsUpdate(cachedSettings, ProvidersSettingsType.Runtime);
                }
            }

            if (CollectionUtil.IsNullOrEmpty(gameAwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(gameAwareProviders))
            {
                for (int i = 0; i < gameAwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = gameAwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnGameReceived(game);
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, "ProviderManager.OnGameReceived", "Error invoking OnGameReceived to IGameAwareProvider: " + gameAwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Reparses the table with currentSetup's platform and play flags and discovers provider
        /// types into the new setup by reflection. It then looks up each listed implementation's
        /// live instance and passes it the new localSettings. Nothing is activated or registered
        /// here, so new settings reach only providers that InitializeRuntime already created.
        /// </summary>
        internal static void DispatchSettingsUpdate(CustomTable settings, ProvidersSettingsType settingsType)
        {
            // parsing settings already evaluates defaults and if implementations are allowed to be loaded into this platform and/or build.
            var setup = ProvidersSetup.Parse(settings, settingsType, currentSetup.IsApplicationPlaying, currentSetup.PlatformType); 

            // Each call scans every assembly in the domain again, so every settings update repeats
            // the full reflection pass.
            GetProviders(setup);
            var instanceLocator = ContainerProvider.Providers;
            // Walks SectionProviders of the new setup and never calls Evaluate on it, so only what
            // Parse and GetProviders put there is considered. Sections with no implementations are
            // skipped.
            foreach (var section in setup.SectionProviders)
            {
                if (CollectionUtil.IsNullOrEmpty(section.Value.implementations))
                {
                    continue;
                }
                
                foreach (var provider in section.Value.implementations)
                {
                    // Looks up by the concrete providerType, which is the key InitializeRuntime
                    // registers activated providers under. A result that is not an IProvider, null
                    // included, is skipped without a log entry.
                    var resolved = instanceLocator.TryGet(provider.providerType);
                    var instance = resolved as IProvider;
                    if (instance != null)
                    {
                        instance.UpdateSettings(provider.localSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Queues the application-modified event for each provider in appEventwareProviders,
        /// passing the event time and data through unchanged.
        /// </summary>
        internal static void OnApplicationModified(DateTime dt, ApplicationModifiedEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(appEventwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(appEventwareProviders))
            {
                for (int i = 0; i < appEventwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = appEventwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnApplicationModified(dt, eventData);
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, "ProviderManager.OnApplicationModified", "Error invoking OnApplicationModified to IApplicationChangeEventRoutedProvider: " + appEventwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same application-change list as OnApplicationModified, because
        /// IApplicationChangeEventRoutedProvider carries both callbacks. A provider receives game
        /// changes only if it implements that interface.
        /// </summary>
        internal static void OnGameModified(DateTime dt, GameModifiedEventData eventData)
        {            
            if (CollectionUtil.IsNullOrEmpty(appEventwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(appEventwareProviders))
            {
                for (int i = 0; i < appEventwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = appEventwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnGameModified(dt, eventData);
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, "ProviderManager.OnGameModified", "Error invoking OnGameModified to IApplicationChangeEventRoutedProvider: " + appEventwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Sent to IUserChangeEventRoutedProvider listeners, not to the user-aware list that
        /// OnFriendsUpdated uses, so the two friend events reach different sets of providers.
        /// </summary>
        internal static void OnFriendsChanged(DateTime dt, FriendsChangedEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(userEventAwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(userEventAwareProviders))
            {
                for (int i = 0; i < userEventAwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = userEventAwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnFriendsChanged(dt, eventData);
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, "ProviderManager.OnFriendsChanged", "Error invoking OnFriendsChanged to IUserChangeEventRoutedProvider: " + userEventAwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Same queued pass over the user-change list as OnFriendsChanged, with the user-changes
        /// data instead.
        /// </summary>
        internal static void OnUserChanges(DateTime dt, UserChangesEventData eventData)
        {            
            if (CollectionUtil.IsNullOrEmpty(userEventAwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(userEventAwareProviders))
            {
                for (int i = 0; i < userEventAwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = userEventAwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnUserChanges(dt, eventData);
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, "ProviderManager.OnUserChanges", "Error invoking OnUserChanges to IUserChangeEventRoutedProvider: " + userEventAwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Queues the payment event for each IPaymentEventRoutedProvider. As with the other events,
        /// an exception thrown by a callback surfaces later on the main thread, not in this loop.
        /// </summary>
        internal static void OnPayment(DateTime dt, PaymentEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(paymentAwareProviders))
                return;

            IDispatcher threadQueue = ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher;

            if (CollectionUtil.IsNotNullOrEmpty(paymentAwareProviders))
            {
                for (int i = 0; i < paymentAwareProviders.Count; i++)
                {
                    try
                    {
                        // Sync with unity thead.
                        var provider = paymentAwareProviders[i];
                        threadQueue.MainThreadEnqueue(() =>
                        {
                            provider.OnPayment(dt, eventData);
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, "ProviderManager.OnPayment", "Error invoking OnPayment to IPaymentEventRoutedProvider: " + paymentAwareProviders[i].GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Discover all providers from all assemblies in app domain and add them to the setup.
        /// </summary>
        private static void GetProviders(ProvidersSetup setup)
        {
            // Any class assignable to IProvider qualifies, including one that gets the interface
            // only through a base class.
            var interfaceType = typeof(IProvider);

            // Get implementations of IProvider.
            ProvidersSetup.ProviderImplementationSettings pImplementationSettings;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // GetTypes is called outside the try block, so an exception while loading an
                // assembly's types leaves this method without the per-type log line below.
                foreach (var type in assembly.GetTypes())
                {
                    if (!interfaceType.IsAssignableFrom(type))
                        continue;
                    // Interfaces and abstract classes are skipped because Activator.CreateInstance
                    // cannot build them later; value types fail IsClass.
                    if (!type.IsClass || type.IsAbstract || type.IsInterface)
                        continue;

                    // Each type gets a fresh settings object, which collects what the attribute
                    // handlers write before the type is accepted or dropped.
                    pImplementationSettings =
                        new ProvidersSetup.ProviderImplementationSettings(type);

                    try
                    {
                        // Custom attributes.
                        foreach (var attribute in pImplementationSettings.providerType.GetCustomAttributes(true))
                        {
                            Func<ProvidersSetup.ProviderImplementationSettings, object, bool> h;
                            // Matched by exact attribute type. GetCustomAttributes(true) also
                            // returns attributes that base classes declare as inheritable, so a
                            // subclass can pick up its base's provider settings.
                            if (attributeHandlersTable.TryGetValue(attribute.GetType(), out h))
                            {
                                h(pImplementationSettings, attribute);
                            }
                        }

                        // A type without ProviderAttribute is logged and skipped. A type that has
                        // the attribute but neither aliases nor interface types is skipped as
                        // well. Only types that pass both checks reach setup.Add.
                        if (!pImplementationSettings.hasProviderAttribute)
                        {
                            Logger.WriteWarning("ProviderManager.GetProviders", "Implementation of '" + interfaceType.Name + "' found, but it has no ProviderAttribute specified! Ignoring class '" + type.Name + "'");
                            continue;
                        }
                        else if (CollectionUtil.IsNullOrEmpty(pImplementationSettings.aliasTypes) && CollectionUtil.IsNullOrEmpty(pImplementationSettings.providerInterfaceTypes))
                        {
                            Logger.WriteWarning("ProviderManager.GetProviders", "Implementation of '" + interfaceType.Name + "' found, but it has no ProviderRegistrationspecified! Ignoring class '" + type.Name + "'");
                            continue;
                        }
                        else
                        {
                            setup.Add(pImplementationSettings);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged with the type's full name and rethrown, which ends
                        // the whole scan. The exception then reaches the caller, InitializeRuntime
                        // or DispatchSettingsUpdate.
                        Logger.WriteError(ex, "ProviderManager.GetProviders", "Error processing provider of type " + type.FullName);
                        throw;
                    }
                }


            }



#pragma warning disable CS0436
            CrossCheckSettingsProviders(setup);
#pragma warning restore CS0436

        }

        private static void CrossCheckSettingsProviders(ProvidersSetup setup)
        {
        }

        /// <summary>
        /// Puts one activated provider into every listener list whose interface it implements and,
        /// if it is also an IContext, registers it in ContextContainer. No duplicate check is made,
        /// so registering the same instance twice makes it receive every event twice.
        /// </summary>
        internal static void RegisterContext(IProvider provider)
        {
            if (provider is IContext)
            {
                ContextContainer.Register(provider as IContext);
            }

            if (provider is IUserAwareProvider)
            {
                userAwareProviders.Add(provider as IUserAwareProvider);
            }

            if (provider is IGameAwareProvider)
            {
                gameAwareProviders.Add(provider as IGameAwareProvider);
            }

            if (provider is IApplicationChangeEventRoutedProvider)
            {
                appEventwareProviders.Add(provider as IApplicationChangeEventRoutedProvider);
            }

            if (provider is IUserChangeEventRoutedProvider)
            {
                userEventAwareProviders.Add(provider as IUserChangeEventRoutedProvider);
            }

            if (provider is IPaymentEventRoutedProvider)
            {
                paymentAwareProviders.Add(provider as IPaymentEventRoutedProvider);
            }
        }

        #region Implementation
        /// <summary>
        /// Build type initialization is not performed; always returns false.
        /// </summary>
        public static bool InitializeBuild(CustomTable settings)
        {
            var result = false;


            return result;
        }

        /// <summary>
        /// Builds an instance through the public parameterless constructor, sets its TAG to the
        /// type's short name and returns it. Any failure returns null after logging, whether the
        /// constructor throws or the object is not an IProvider, and InitializeRuntime then skips
        /// that implementation.
        /// </summary>
        private static IProvider ActivateProvider(Type providerType)
        {
            object result = null;
            #region Create Instance
            try
            {
                result = Activator.CreateInstance(providerType);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so result stays null and the
                // activation-failed branch below logs a second message that names the type.
                Logger.WriteError(e, "ProviderInstanceLocator.ActivateProvider", "Provider activation fail");
            }
            #endregion

            if (result != null)
            {
                var providerInstance = result as IProvider;
                if (providerInstance != null)
                {
                    providerInstance.TAG = providerType.Name;
                    return providerInstance;
                }
                else
                {
                    Logger.WriteError("ProviderInstanceLocator.ActivateProvider", "Type change of " + providerType.Name + " failed.");
                }
            }
            else
            {
                Logger.WriteError("ProviderInstanceLocator.ActivateProvider", "Activation of " + providerType.Name + " failed.");
            }

            return null;
        }

        /// <summary>
        /// Initialize SDK on application runtime. Runtime type settings are evaluated.
        /// </summary>
        /// <param name="platform">Provide a platform for provider initialization. This order supports running under Unity editor.</param>
        public static void InitializeRuntime(CustomTable settings, bool isApplicationPlaying, PlatformType platform)
        {
            // Guards against a second initialization; only DeinitilizeRuntime, which sets
            // currentSetup to null, lets this run again.
            if (currentSetup != null)
                return;

            // Null or empty settings only log a warning. Parsing and discovery still go ahead, so
            // providers the setup resolves as defaults can still be brought up.
            if (CustomTable.IsNullOrEmpty(settings))
            {
                Logger.WriteWarning(TAG, "No settings provided for SDK.");
            }

            // currentSetup is assigned before discovery. If GetProviders throws, later calls still
            // see it set and return at the guard above.
            currentSetup = ProvidersSetup.Parse(settings, ProvidersSettingsType.Runtime, isApplicationPlaying, platform);

            GetProviders(currentSetup);

            // Evaluate default providers if not defined.
            currentSetup.Evaluate();

            // Create instances and setup instance mapping.
            var providers = ContainerProvider.Providers;

            // The report comes from InstanceProvider and is disposed when the using block ends. It
            // is written to the debug log once, after every section has been processed.
            using (var report = InstanceProvider.Get<TextBuilder>())
            {
                report.Append("Initializing providers for runtime platform ").Append(platform.ToString()).Append(". isApplicationPlaying=").Append(isApplicationPlaying).AppendLine();
                foreach (var providerSectionKV in currentSetup.SectionRegistrations)
                {
                    report.Append("ProviderSection: '").Append(providerSectionKV.Key).Append("' ");
                    var implementations = providerSectionKV.Value;
                    // Sections with no implementations are noted in the report and skipped.
                    if (CollectionUtil.IsNullOrEmpty(implementations))
                    {
                        report.Append("no provider registrations.").AppendLine().AppendLine();
                        continue;
                    }
                    report.Append("total registrations: ").Append(implementations.Count).Append(":");

                    #region ForEach Implementation
                    // Implementations are handled in list order. Each one is either matched to an
                    // instance created at application creation, or activated, registered and given
                    // a locator context.
                    for (int i = 0; i < implementations.Count; i++)
                    {
                        report.AppendLine().Append("ProviderType: '").Append(implementations[i].providerType.Name).Append("'");

                        #region Skip Init
                        // If provider was init on application create, do not re-register new instance. Only call UpdateSettings() on previous instance.
                        if (implementations[i].forceInitType == ProviderForceInitializationType.OnApplicationCreate)
                        {
                            // Mandatory Force Init
                            report.Append(" was initialized OnApplicationCreate (will not be re-registerd). ");
                            // The lookup tries the concrete type first, then each interface type,
                            // then each alias, and keeps the first IProvider found. The loops keep
                            // running after a match only so that every name goes into the report.
                            var instance = providers.TryGet(implementations[i].providerType) as IProvider;
                            if (CollectionUtil.IsNotNullOrEmpty(implementations[i].providerInterfaceTypes))
                            {
                                report.Append(" using interface registrations");
                                for (int j = 0; j < implementations[i].providerInterfaceTypes.Count; j++)
                                {
                                    report.Append(" '").Append(implementations[i].providerInterfaceTypes[j].Name).Append("',");
                                    if (instance == null)
                                    {
                                        instance = providers.TryGet(implementations[i].providerInterfaceTypes[j]) as IProvider;
                                    }
                                }
                                // Removes the comma written after the last interface name. The
                                // list is non-empty here, so there is always one to remove; for
                                // example, " 'IStore'," becomes " 'IStore'".
                                report.Length--;
                            }
                            if (CollectionUtil.IsNotNullOrEmpty(implementations[i].aliasTypes))
                            {
                                report.Append(" using aliases: ");
                                for (int j = 0; j < implementations[i].aliasTypes.Count; j++)
                                {
                                    report.Append("'").Append(implementations[i].aliasTypes[j].Name).Append("',");
                                    if (instance == null)
                                    {
                                        instance = providers.TryGet(implementations[i].aliasTypes[j]) as IProvider;
                                    }
                                }
                                report.Length--;
                            }

                            if (instance == null)
                            {
                                Logger.WriteWarning("ProviderManager.InitializeRuntime", "ProviderType '" + implementations[i].providerType.Name + "' was initialized OnApplicationCreate but instance was not obtained from locator! Will not call UpdateSettings()!");
                                report.AppendLine().Append(" WARNING: instance was not obtained from locator! Will not call UpdateSettings()!");
                                continue;
                            }
                            report.Append(" Invoking UpdateSettings()...");
                            instance.UpdateSettings(implementations[i].localSettings);
                            // Whether or not an instance was found, this path never sets Instance
                            // or Context and never calls RegisterContext. The implementation
                            // therefore gets no listener entries here, and OnApplicationStarted
                            // and the default initialization below skip it.
                            continue;
                        }
                        #endregion

                        // Activate instance.
                        var provider = ActivateProvider(implementations[i].providerType);
                        // A failed activation leaves Instance and Context null, which
                        // OnApplicationStarted and the default-initialization loop below check
                        // before using them.
                        if (provider == null)
                        {
                            report.Append(" WARNING: activation failed, provider not registered.");
                            continue;
                        }

                        // The listener lists are filled as soon as the instance exists, before
                        // locator registration and before any CreateInstance call below, so a
                        // queued event can reach a provider whose context has not yet built it.
                        RegisterContext(provider);

                        // Register for instant access.
                        implementations[i].Instance = provider;

                        // Each provider refers to a hub context which in turn offers additional possibilities.
                        var locatorContext = providers.Register(provider.GetType(), () => provider);
                        // The context returned for the concrete type is the same one registered
                        // under every interface and alias key below. Section, settings and type
                        // lists are copied onto it so that code holding only the context can read
                        // them.
                        implementations[i].Context = locatorContext;
                        locatorContext.providerType = implementations[i].providerType;
                        locatorContext.localSettings = implementations[i].localSettings;
                        locatorContext.section = providerSectionKV.Key;
                        // Save interface types and aliases on the locator context.
                        locatorContext.interfaceTypes = implementations[i].providerInterfaceTypes;
                        locatorContext.aliasTypes = implementations[i].aliasTypes;

                        #region Register InterfaceTypes
                        // Each interface type is registered to the same locator context, so locating the interface resolves this provider.
                        if (CollectionUtil.IsNotNullOrEmpty(implementations[i].providerInterfaceTypes))
                        {
                            report.Append(" with interface registrations");
                            foreach (var type in implementations[i].providerInterfaceTypes)
                            {
                                report.Append(" '").Append(type.Name).Append("',");
                                providers.Register(type, locatorContext);
                            }
                            // Removes the trailing comma after the last interface name in the
                            // report.
                            report.Length--;
                        }
                        #endregion

                        // Alias names are separated by ", " written between items, so unlike the
                        // interface list nothing needs trimming; aliases A and B appear as 'A',
                        // 'B'.
                        if (CollectionUtil.IsNotNullOrEmpty(implementations[i].aliasTypes))
                        {
                            report.Append(" using aliases: ");

                            for (int j = 0; j < implementations[i].aliasTypes.Count; j++)
                            {
                                report.Append("'").Append(implementations[i].aliasTypes[j].Name).Append("'");
                                if (j < implementations[i].aliasTypes.Count - 1)
                                {
                                    report.Append(", ");
                                }
                                // Each alias key maps to the same locatorContext, so locating by
                                // alias resolves this provider.
                                providers.Register(implementations[i].aliasTypes[j], locatorContext);
                            }

                        }

                        // Force provider init.
                        if (implementations[i].forceInitType == ProviderForceInitializationType.OnApplicationStarted)
                        {
                            // Only sets a flag on the context; this method never reads it, and
                            // OnApplicationStarted chooses providers by forceInitType instead.
                            locatorContext.forceInitOnApplicationStart = true;
                        }
                    }
                    #endregion
                    report.AppendLine().AppendLine();
                }
                Logger.WriteDebug("ProviderManager.InitializeRuntime", report.ToString());
            }

            //now lets do the default initialization.
            foreach (var kv in currentSetup.SectionRegistrations)
            {
                foreach (var implementation in kv.Value)
                {

                    // init only providers forced to initialize on registration. the rest are initialized when anything is requested from them.
                    if (implementation.Instance != null
                        &&
                        implementation.Context != null
                        &&
                        implementation.forceInitType == ProviderForceInitializationType.OnRegistration
                        )
                    {
                        // Only OnRegistration providers are built at this point.
                        // OnApplicationCreate ones have no Context and never reach this call,
                        // while OnApplicationStarted and Asynchronous ones wait for
                        // OnApplicationStarted.
                        implementation.Context.CreateInstance();
                    }
                }
            }

            // call code finished listeners.
            if (OnProvidersRegistered != null)
            {
                // Raised on the calling thread once every registration and OnRegistration instance
                // is done, so handlers find the locator and the listener lists complete.
                OnProvidersRegistered();
            }
        }

        /// <summary>
        /// Destroys the locator's registrations, empties all five listener lists and clears
        /// currentSetup so that InitializeRuntime can run again. The dispatcher is not touched
        /// here, so callbacks that are already queued still run with the providers they captured.
        /// </summary>
        public static void DeinitilizeRuntime()
        {
            ContainerProvider.Providers.Destroy();

            userAwareProviders.Clear();
            gameAwareProviders.Clear();
            appEventwareProviders.Clear();
            userEventAwareProviders.Clear();
            paymentAwareProviders.Clear();

            currentSetup = null;
        }

        #endregion

        /// <summary>
        /// Tells ProvidersSetup.Parse which kind of settings to evaluate. This class passes only
        /// Runtime, from InitializeRuntime and DispatchSettingsUpdate.
        /// </summary>
        public enum ProvidersSettingsType
        {
            Runtime = 0,
            Build = 1,
            Editor = 2
        }


    }
}
