/*
 * Implements Google social login over a plugin fetched from PluginsContainer, and reports every
 * outcome through RuntimeCompletionHandler callbacks instead of return values. OnInit seeds the
 * shared nid identity from saved preferences, fetches the plugin, hands it the settings and then
 * reports the init result. Login and connection-setup updates first initialize the plugin when
 * pluginInitialized is false, and only then log in or refresh the token. A refresh that returns an
 * empty ID or token falls back to a full login. Each successful login or refresh overwrites nid,
 * and analytics events mark the start and the outcome of each login.
 */
using System;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.SocialNetworking;
using Drarorel.Multiplayer.Providers.SocialNetworking.Google;
using Drarorel.Multiplayer.Users;
using Drarorel.Plugins;
using Drarorel.Providers;
using Drarorel.Providers.Models;
using Drarorel.Runtime;
using Drarorel.Utilities;
using Drarorel.SDK.Providers.Analytics;
using Drarorel.SDK.Providers.SocialNetworking.Google;

namespace Drarorel.SDK.Providers.SocialNetworking {

    /// <summary>
    /// The Provider attribute registers this class as "GoogleProvider" in the "SocialNetworking"
    /// category with the OnInit force-initialization type, and ProviderRegistration pairs the class
    /// with IGoogleSocialProvider.
    /// </summary>
    [Provider("SocialNetworking", "GoogleProvider", null, ProviderForceInitializationType.OnInit)]
    [ProviderRegistration(typeof(GoogleSocialProvider), typeof(IGoogleSocialProvider))]
    public class GoogleSocialProvider :
        SocialProviderBase<GoogleSocialProviderSettings>, IGoogleSocialProvider {
        /// <summary>
        /// Key passed to PluginsContainer.GetPlugin in OnInit.
        /// </summary>
        public const string PLUGIN_NAME = "googlePlugin";

        #region Private members

        /// <summary>
        /// Assigned only in OnInit; every other method calls through it, so they rely on OnInit
        /// having fetched it without throwing.
        /// </summary>
        private IGooglePlugin plugin;
        /// <summary>
        /// Current identity, seeded in OnInit and overwritten with the ID and token from each
        /// successful login or refresh.
        /// </summary>
        private NetworkIdentifier nid;
        
        #endregion

        #region Constructors

        public GoogleSocialProvider() {
        }

        #endregion

        private void OnPluginInitialized(RuntimeCompletion<GoogleSocialLoginResult, SocialProviderErrorTypes> args) {
        }

        protected override void OnInit() {
            // Adds a debugEnabled entry of true before the settings are handed to the plugin
            // below.
            settings.Add("debugEnabled", true);
            bool success = true;
            string message = null;
            try {
                NetworkIdentifier nidLocal = PreferencesBase.Nid;
                // A saved ID and token are kept only when the stored network is GooglePlus; any
                // other saved network starts with null ID and token.
                if (nidLocal.Network == NetworkType.GooglePlus) {
                    nid = new NetworkIdentifier(NetworkType.GooglePlus, nidLocal.NetworkID, nidLocal.Token);
                } else {
                    nid = new NetworkIdentifier(NetworkType.GooglePlus, null, null);
                }
                // An exception from this lookup or from OnProviderInit is caught below and turned
                // into a failure message of the exception header plus its message.
                plugin = PluginsContainer.GetPlugin<IGooglePlugin>(PLUGIN_NAME);
                plugin.OnProviderInit(settings, settings.DebugEnabled, OnPluginInitialized);
            } catch (Exception ex) {
                success = false;
                message = ExceptionUtil.ToHeader(ex) + Environment.NewLine + ExceptionUtil.ToMessage(ex, false);
            } finally {
                if (DebugEnabled) {
                    Logger.WriteDebug(GetTag("OnInit"), "Provider initialized with settings " + settings.ToString());
                }
                // Sits in finally, so InitFinished is reached on both the success and the
                // exception path.
                InitFinished(success, message);
            }
        }
        
        protected override void UpdateConnectionSetup(ConnectionSetup args,
            RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted) {
            try {
                // Any other network is answered at once with an InvalidArgument error and nothing
                // is refreshed.
                if (args.networkIdentifier.Network != NetworkType.Google) {
                    onCompleted.Dispatch(new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(SocialProviderErrorTypes.InvalidArgument, "Only NetworkType.Facebook can be updated by FacebookSocialProvider!"));
                    return;
                }
                if (pluginInitialized == false) {
                    if (DebugEnabled) Logger.WriteDebug(GetTag("UpdateConnectionSetup"), "GPG plugin not initialized. Initializing...");
                    // On an init error the handler gets the error and pluginInitialized stays
                    // false, so the next call tries initializing again.
                    plugin.Initialize(settings, (initCompletion) => {
                        if (onCompleted.DispatchIfError(initCompletion)) return;
                        pluginInitialized = true;
                        PerformUpdateConnectionSetup(args, onCompleted);

                    });
                    // Returns here so the update is performed only from the init callback and not
                    // a second time below.
                    return;
                }
                PerformUpdateConnectionSetup(args, onCompleted);
            } catch (Exception ex) {
                // Exceptions thrown while starting either path are dispatched as UndefinedError.
                onCompleted.DispatchError(ex, SocialProviderErrorTypes.UndefinedError);
            }
        }

        protected override void LoginInternal(
            RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted) {
            if (pluginInitialized == false) {
                // The init result already carries UserID and ServerAuthCode, which are stored in
                // nid before the login runs.
                plugin.Initialize(settings, (args) => {
                    if (onCompleted.DispatchIfError(args)) return;
                    pluginInitialized = true;
                    nid.NetworkID = args.Result.UserID;
                    nid.Token = args.Result.ServerAuthCode;
                    PerformLogin(onCompleted);
                });

                return;
            }
            PerformLogin(onCompleted);
        }

        public override void Logout(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted) {
            // Forwards the plugin's logout completion to the caller unchanged.
            plugin.PerformLogout(settings, (args) => {
                onCompleted.Dispatch(args);
            });
        }
        
        #region Private methods

        #region Login & Init methods

        private void PerformLogin(
            RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted) {
            // Logs "login-start" to the analytics provider before the plugin call, so every
            // attempt is counted even if it fails.
            ProviderContainer.Get<AnalyticsProviderBase>().LogSocial("login-start", 0,
                GetType().Name, null, null,AnalyticsProviderDestination.Google);
            plugin.PerformLogin(settings, (args) => {OnPerformLogin(args, onCompleted);});
        }

        private void OnPerformLogin(RuntimeCompletion<GoogleSocialLoginResult, SocialProviderErrorTypes> pluginCompletion, RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted) {
            // Cleared before any checks, so the flag is reset on both failure and success.
            isLoginRunning = false;
            RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes> runtimeCompletion = null;
            GoogleSocialLoginResult loginArgs = pluginCompletion.Result;
            // The first matching check decides the failure. For example, a result whose UserID is
            // set but whose ServerAuthCode is empty skips the first two checks and fails with
            // UndefinedError "Login did not succeed!".
            if (pluginCompletion.HasRuntimeError) {
                runtimeCompletion =
                    new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(
                        pluginCompletion.RuntimeError);
            } else if (pluginCompletion.HasResult == false) {
                runtimeCompletion =
                    new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(
                        SocialProviderErrorTypes.UndefinedError, "NullLoginArgs from plugin!");
            } else if (loginArgs.ServerAuthCode.IsNullOrEmpty()) {
                runtimeCompletion =
                    new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(
                        SocialProviderErrorTypes.UndefinedError, "Login did not succeed!");
            }
            if (runtimeCompletion != null) {
                // Only an error passed through from the plugin can be Cancelled, because the two
                // locally built errors are UndefinedError.
                if (runtimeCompletion.RuntimeErrorType == SocialProviderErrorTypes.Cancelled) {
                    ProviderContainer.Get<AnalyticsProviderBase>().LogSocial("login-cancelled", 0,
                        GetType().Name, null, null,AnalyticsProviderDestination.Google);
                } else {
                    // Sends the error message to analytics, or null when the completion has no
                    // error object.
                    ProviderContainer.Get<AnalyticsProviderBase>().LogSocial("login-failed", 0,
                        GetType().Name, null, runtimeCompletion.RuntimeError == null ? null : runtimeCompletion.RuntimeError.Message,AnalyticsProviderDestination.Google);
                }
                // Forwards only the error, without the plugin's result.
                onCompleted.DispatchError(runtimeCompletion.RuntimeError);
            } else {
                nid.NetworkID = loginArgs.UserID;
                nid.Token = loginArgs.ServerAuthCode;
                if (DebugEnabled) {
                    Logger.WriteDebug(GetTag("OnPerformLogin"), "GPG login finished with nid: " + nid.NetworkID);
                }
                // Success hands back a new ConnectionSetup built from the just-updated nid, with
                // ConnectSettingsFlags.None.
                onCompleted.DispatchSuccess(ConnectionSetup.Create(NetworkType.Google, nid.NetworkID, nid.Token,
                    ConnectSettingsFlags.None));
            }
        }

        /// <summary>
        /// This will refresh access token. If refresh access token is unable to refresh, this method will perform full login.
        /// If login was not successful, RuntimeCompletionHandler will be dispatched with error type, otherwise,
        /// dispatch with success would happen.
        /// </summary>
        private void PerformUpdateConnectionSetup(
            ConnectionSetup args,
            RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted) {
            try {
                if (DebugEnabled) Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), "Refreshing access token from FB plugin...");
                // The plugin receives the caller's current identifier. Its completion holds either
                // an error, which is forwarded, or a refreshed ID and token.
                plugin.RefreshAccessToken(args.NetworkIdentifier,
                    (refreshCompletion) => {
                        if (onCompleted.DispatchIfError(refreshCompletion)) {
                            return;
                        }
                        try {
                            // If either the refreshed ID or the token is empty, the refresh is
                            // treated as unusable and a full login takes its place.
                            if (refreshCompletion.Result.NetworkID.IsNullOrEmpty() ||
                                refreshCompletion.Result.Token.IsNullOrEmpty()) {
                                if (DebugEnabled) Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), "Refreshing access token returned null token. Performing GPG login...");
                                PerformLogin((loginCompletion) => {
                                    if (onCompleted.DispatchIfError(loginCompletion)) return;
                                    // OnPerformLogin has already written these values into nid
                                    // before this handler runs, so these lines copy the same ID
                                    // and token again from the login result.
                                    nid.NetworkID = loginCompletion.Result.NetworkIdentifier.NetworkID;
                                    nid.Token = loginCompletion.Result.NetworkIdentifier.Token;
                                    if (DebugEnabled) {
                                        Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), "GPG login finished with nid: " + nid.NetworkID);
                                    }
                                    // The caller's own args object is updated and returned, with
                                    // the app ID from settings, rather than a new ConnectionSetup
                                    // as in plain login.
                                    args.GoogleAppID = settings.AppID;
                                    
                                    args.NetworkIdentifier.NetworkID = nid.NetworkID;
                                    args.NetworkIdentifier.Token = nid.Token;
                                    onCompleted.DispatchSuccess(args);
                                });
                            } else {
                                // A usable refresh result replaces both the ID and the token in
                                // nid.
                                nid.NetworkID = refreshCompletion.Result.NetworkID;
                                nid.Token = refreshCompletion.Result.Token;
                                if (DebugEnabled) {
                                    Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), "Refreshing access token finished with nid: " + nid.NetworkID);
                                }
                                args.GoogleAppID = settings.AppID;
                                
                                args.NetworkIdentifier.NetworkID = nid.NetworkID;
                                args.NetworkIdentifier.Token = nid.Token;
                                onCompleted.DispatchSuccess(args);
                            }

                        } catch (Exception ex) {
                            // Exceptions thrown while handling the refresh result are dispatched
                            // as UndefinedError here, separately from the outer catch that covers
                            // starting the refresh.
                            onCompleted.DispatchError(ex, SocialProviderErrorTypes.UndefinedError);
                        }
                    }
                );
            } catch (Exception ex) {
                onCompleted.DispatchError(ex, SocialProviderErrorTypes.UndefinedError);
            }
        }

        #endregion

        #endregion


    }
}
