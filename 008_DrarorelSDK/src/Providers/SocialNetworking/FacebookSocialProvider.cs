/*
 * Wraps a Facebook plugin, fetched from PluginsContainer in OnInit, as a social provider that
 * handles login, logout, token refresh, Graph queries, app requests, link sharing and friend
 * lists. OnInit must run first, because every other method calls through fb without checking for
 * null. Most calls start the plugin with fb.Initialize when pluginInitialized is false, then hand
 * its asynchronous callback results to a RuntimeCompletionHandler, turning plugin errors, missing
 * results and exceptions into SocialProviderErrorTypes. The nid field holds the Facebook user id
 * and token that the login, refresh and profile-parsing paths share, each overwriting it in turn.
 * A login goes PerformLogin, then OnPerformLogin, then a Graph profile query, then
 * ParseGraphProfile, which builds the ConnectionSetup it dispatches.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Data;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Providers;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.SocialNetworking.Facebook;
using Drarorel.Multiplayer.Users;
using Drarorel.Plugins;
using Drarorel.Principal;
using Drarorel.Providers;
using Drarorel.Runtime;
using Drarorel.SDK.Providers.Analytics;
using Drarorel.SDK.Providers.SocialNetworking.Facebook;
using Drarorel.Utilities;

namespace Drarorel.SDK.Providers.SocialNetworking
{
    /// <summary>
    /// Provides Facebook related features.
    /// </summary>
    [Provider("SocialNetworking", "FacebookProvider", null, ProviderForceInitializationType.Always)]
    [ProviderRegistration(typeof(FacebookSocialProvider), typeof(IFacebookSocialProvider))]
    public class FacebookSocialProvider : SocialProviderBase<FacebookSocialProviderSettings>, IFacebookSocialProvider
    {
        #region Data type(s)

        /// <summary>
        /// Flag values can be combined with bitwise OR, so PublicProfile | Email is 1 | 4 = 5, and
        /// a set of categories fits in one value.
        /// </summary>
        [Flags]
        [Serializable]
        public enum PermissionsCategory
        {
            None = 0,
            PublicProfile = 1,
            AppFriends = 2,
            Email = 4,
            ExtendedProfile = 16,
            ExtendedPermissions = 32,
            OpenGraph = 64,
            Page = 128,
        };

        #endregion

        #region Constant(s)

        /// <summary>
        /// OnInit passes this key to PluginsContainer.GetPlugin to fetch the plugin instance that
        /// fb holds for the rest of the provider's life.
        /// </summary>
        public  const string PLUGIN_NAME      = "fbPlugin";
        /// <summary>
        /// OnPerformLogin sends this Graph path after a login succeeds. ParseGraphProfile reads
        /// only the "id" field of the reply.
        /// </summary>
        private const string QueryProfile     = "/me?fields=id,name,email,first_name,last_name,picture.width(120).height(120)";
        private const string QueryPermission  = "/me?permission";

        #endregion

        /// <summary>
        /// OnInit assigns this. Only IsPluginLoggedIn and IsPluginInitialized allow for it still
        /// being null, so any other member called before OnInit throws.
        /// </summary>
        private IFacebookPlugin       fb;
        /// <summary>
        /// OnInit seeds this from the stored preferences. LoginInternal's init callback,
        /// OnPerformLogin, PerformUpdateConnectionSetup and ParseGraphProfile then overwrite its
        /// NetworkID and Token, so it always holds the latest identity any of them saw.
        /// </summary>
        private NetworkIdentifier     nid;

        #region Property(ies)

        /// <summary>
        /// PerformUpdateConnectionSetup copies this same settings value into
        /// ConnectionSetup.FacebookAppID.
        /// </summary>
        public string AppID
        {
            get { return settings.AppID; }
        }

        /// <summary>
        /// Returns false rather than throwing when OnInit has not fetched the plugin yet.
        /// </summary>
        public bool IsPluginLoggedIn
        {
            get { return fb != null && fb.IsLoggedIn; }
        }

        public bool IsPluginInitialized
        {
            get { return fb != null && fb.IsInitialized; }
        }

        #endregion

        #region Method(s)

        /// <summary>
        /// This is the completion passed to fb.OnProviderInit. It acts only when
        /// InitPluginWithProvider is set, because in that mode OnInit's finally block leaves
        /// InitFinished to this callback. Success needs non-null args with neither kind of error.
        /// The message takes the runtime error before the service error, so args carrying only a
        /// service error give success false and that error's log message.
        /// </summary>
        private void OnPluginInitialized(RuntimeCompletion<FacebookSocialLoginResult, SocialProviderErrorTypes> args)
        {
            if (this.settings.InitPluginWithProvider)
            {
                var success = args != null && !args.HasRuntimeError && !args.HasServiceError;
                pluginInitialized = success;
                var initMessage = args == null ? "NullInitArgs" :
                                  args.HasRuntimeError ? args.RuntimeError.ToLogMessage() :
                                  args.HasServiceError ? args.ServiceError.ToLogMessage() : null;
                if (this.DebugEnabled)
                {
                    Logger.WriteDebug(GetTag("OnInit"), "Provider initialized. " +
                                                        Environment.NewLine + "Success:" + success +
                                                        Environment.NewLine + "Init message: " + initMessage +
                                                        Environment.NewLine + "Used settings: " + settings);
                }

                InitFinished(success, initMessage);
            }
        }

        protected override void OnInit()
        {
            // The settings object gets this entry before the plugin ever sees it, since
            // OnProviderInit below receives the same settings instance.
            settings.Add("debugEnabled", true);
            var success = true;
            var message = (string) null;
            try
            {
                // The stored identity is reused only when it belongs to Facebook. Otherwise nid
                // starts as a Facebook identifier with null NetworkID and Token, for the login
                // path to fill later.
                var preferencesNid = PreferencesBase.Nid;
                nid = preferencesNid.Network == NetworkType.Facebook
                          ? new NetworkIdentifier(NetworkType.Facebook, preferencesNid.NetworkID, preferencesNid.Token)
                          : new NetworkIdentifier(NetworkType.Facebook, null, null);
                settings.OnHideUnity = OnHideUnity;
                // If GetPlugin throws, fb stays unassigned and the catch block marks the init as
                // failed.
                fb = PluginsContainer.GetPlugin<IFacebookPlugin>(PLUGIN_NAME);
                // When InitPluginWithProvider is set, the provider is not finished here: it stays
                // pending until the plugin invokes OnPluginInitialized.
                fb.OnProviderInit(settings, settings.DebugEnabled, OnPluginInitialized);
            }
            catch (Exception exception)
            {
                // An exception from the preferences lookup, the plugin lookup or OnProviderInit
                // ends up here, and its header and message text become the failure message given
                // to InitFinished.
                success = false;
                message = exception.ToHeader() + Environment.NewLine + exception.ToMessage(false);
            }
            finally
            {
                // If initialization failed OR doesn not initialize
                // the plugin then here is the place for finalizing the init process
                if (!success || !settings.InitPluginWithProvider)
                {
                    if (this.DebugEnabled)
                    {
                        Logger.WriteDebug(GetTag("OnInit"), "Provider initialized. " +
                                                            Environment.NewLine + "Success:" + success +
                                                            Environment.NewLine + "Init message: " + message +
                                                            Environment.NewLine + "Used settings: " + settings);
                    }

                    // On this path no plugin callback will finish the init, so the provider
                    // reports its result directly, with a null message when it succeeded.
                    InitFinished(success, message);
                }
            }
        }

        protected override void OnInitFinished(bool success)
        {
            // The base class runs first, so Status already shows this init result when it is
            // tested below.
            base.OnInitFinished(success);

            try
            {
                if (Status == ProviderStatusType.Initialized)
                {
                    // The activation result is ignored, and an exception is only logged, so a
                    // failed activation never changes the init outcome.
                    fb.PerformActivateApp(result =>
                        {
                        });
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, GetTag("OnInitFinished"));
            }
        }

        public override void OnApplicationResumed(ApplicationResumeArgs args)
        {
            try
            {
                // The base resume logic sits inside the try, so an exception from it is only
                // logged as well, and the activation call is then skipped.
                base.OnApplicationResumed(args);
                if (Status == ProviderStatusType.Initialized)
                {
                    fb.PerformActivateApp(result =>
                        {
                        });
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, GetTag("OnApplicationResumed"));
            }
        }

        protected override void UpdateConnectionSetup(ConnectionSetup args,
                                                      RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted)
        {
            try
            {
                // Identifiers from other networks are refused with a ProviderConfiguration error
                // before any plugin call.
                if (args.networkIdentifier.Network != NetworkType.Facebook)
                {
                    onCompleted.Dispatch(
                        new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(
                            SocialProviderErrorTypes.ProviderConfiguration, @"Only NetworkType.Facebook can be updated by FacebookSocialProvider!"));
                    return;
                }

                if (!pluginInitialized)
                {
                    if (this.DebugEnabled)
                    {
                        Logger.WriteDebug(GetTag("UpdateConnectionSetup"), @"FB plugin not initialized. Initializing...");
                    }

                    // The plugin is initialized on demand. An init error goes to the caller
                    // through DispatchIfError; on success the flag is set so later calls skip this
                    // step, and the refresh goes ahead.
                    fb.Initialize(settings, initCompletion =>
                        {
                            if (onCompleted.DispatchIfError(initCompletion))
                            {
                                return;
                            }

                            pluginInitialized = true;
                            PerformUpdateConnectionSetup(args, onCompleted);
                        });
                    return;
                }

                PerformUpdateConnectionSetup(args, onCompleted);
            }
            catch (Exception exception)
            {
                // Catches only exceptions thrown synchronously while starting the work; errors
                // that arrive later come through the plugin callbacks.
                onCompleted.DispatchError(exception, SocialProviderErrorTypes.RuntimeError);
            }
        }

        protected override void LoginInternal(RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted)
        {
            // When plugin is not initialized
            if (!pluginInitialized)
            {
                // On first use the plugin is initialized, and the user id and access token from
                // the init result are written into nid before the login runs. nid keeps these even
                // if the login that follows fails. Unlike UpdateConnectionSetup, this method has
                // no try/catch, so synchronous exceptions go to the caller.
                fb.Initialize(settings, args =>
                    {
                        if (onCompleted.DispatchIfError(args))
                        {
                            return;
                        }

                        pluginInitialized = true;
                        nid.NetworkID = args.Result.UserID;
                        nid.Token = args.Result.AccessToken;

                        PerformLogin(onCompleted);
                    });
                return;
            }

            PerformLogin(onCompleted);
        }

        public override void Logout(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted)
        {
            // Forwards straight to the plugin. Neither nid nor pluginInitialized is changed here.
            fb.PerformLogout(settings, onCompleted);
        }

        public void GraphAPI(string endpoint, Dictionary<string, string> parameters, RuntimeCompletionHandler<FacebookSocialGraphResult, SocialProviderErrorTypes> onCompleted)
        {
            // Plugin errors are forwarded as they are, a callback with no result becomes
            // InvalidResponse, and otherwise the plugin's result object reaches the caller
            // unchanged.
            fb.PerformGraph(endpoint, parameters, graphCompletion =>
                {
                    if (onCompleted.DispatchIfError(graphCompletion))
                    {
                        return;
                    }

                    if (!graphCompletion.HasResult)
                    {
                        onCompleted.DispatchError(null, SocialProviderErrorTypes.InvalidResponse, "FB plugin did not return result!");
                        return;
                    }

                    onCompleted.DispatchSuccess(graphCompletion.Result);
                });
        }

        public void AppRequest(string title, string message, string directRequestTo, string payload, RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted)
        {
            // The caller only gets VoidResult on success, so the plugin's result is checked for
            // presence and then dropped.
            fb.PerformAppRequest(title, message, directRequestTo, payload, appCompletion =>
            {
                if (onCompleted.DispatchIfError(appCompletion))
                {
                    return;
                }

                if (!appCompletion.HasResult)
                {
                    onCompleted.DispatchError(null, SocialProviderErrorTypes.InvalidResponse, "FB plugin did not return result!");
                    return;
                }

                onCompleted.DispatchSuccess(VoidResult.Instance);
            });
        }

        public void GetFriends(RuntimeCompletionHandler<Collection<UserFriend>, SocialProviderErrorTypes> onCompleted)
        {
            // The path is fixed, and this call passes no parameters.
            fb.PerformGraph("/me/friends", null, graphCompletion =>
                {
                    if (onCompleted.DispatchIfError(graphCompletion))
                    {
                        return;
                    }

                    if (!graphCompletion.HasResult)
                    {
                        onCompleted.DispatchError(null, SocialProviderErrorTypes.InvalidResponse, "FB plugin did not return result!");
                        return;
                    }

                    var friends = new Collection<UserFriend>();
                    try
                    {
                        // A null or empty list is not an error: the caller gets an empty
                        // collection.
                        if (graphCompletion.Result.ResultList != null && graphCompletion.Result.ResultList.Count > 0)
                        {
                            for (var i = 0; i < graphCompletion.Result.ResultList.Count; i++)
                            {
                                // Each entry is turned into text and parsed into a CustomTable.
                                // Null or unparseable entries are skipped rather than failing the
                                // whole call, so a list of three entries whose second is null
                                // yields two friends.
                                var item = graphCompletion.Result.ResultList[i];
                                if (item == null)
                                {
                                    continue;
                                }

                                var table = CustomTable.TryParse(item.ToString());
                                if (CustomTable.IsNullOrEmpty(table))
                                {
                                    continue;
                                }

                                var friend = new UserFriend();
                                friend.Network = NetworkType.Facebook;
                                // Missing keys come back as null through the GetString default, so
                                // a friend can be added with a null id, name or picture.
                                friend.NetworkID = table.GetString("id", null);
                                friend.Name = table.GetString("name", null);
                                friend.Avatar = table.GetString("picture", null);
                                friends.Add(friend);
                            }

                        }
                        onCompleted.DispatchSuccess(friends);
                    }
                    catch (Exception exception)
                    {
                        // An exception during parsing drops any friends already collected, and the
                        // caller gets only this RuntimeError.
                        onCompleted.DispatchError(exception, SocialProviderErrorTypes.RuntimeError, "Error parsing friend objects!");
                    }
                });
        }

        public void ShareLink(FacebookSocialShareLinkRequestArgs args, RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted)
        {
            // Same handling as AppRequest: errors are forwarded, a missing result becomes
            // InvalidResponse, and success carries no data.
            fb.PerformShareLink(args, shareCompletion =>
            {
                if (onCompleted.DispatchIfError(shareCompletion))
                {
                    return;
                }

                if (!shareCompletion.HasResult)
                {
                    onCompleted.DispatchError(null, SocialProviderErrorTypes.InvalidResponse, "FB plugin did not return result!");
                    return;
                }

                onCompleted.DispatchSuccess(VoidResult.Instance);
            });
        }

        /// <summary>
        /// OnInit places this handler in settings.OnHideUnity. It does nothing with the flag it
        /// receives.
        /// </summary>
        private void OnHideUnity(bool b)
        {
        }

        private void PerformLogin(RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted)
        {
            // The "login-start" analytics event is logged before the plugin login begins, so the
            // failure or cancel event in OnPerformLogin follows it.
            var analytics = ProviderContainer.Get<AnalyticsProviderBase>();
            analytics.LogSocial("login-start", 0, GetType().Name, null, null);

            // The plugin's raw result always goes through OnPerformLogin, which checks it and runs
            // the profile query before the caller hears anything.
            this.fb.PerformLogin(settings, args => OnPerformLogin(args, onCompleted));
        }

        private void PerformUpdateConnectionSetup(ConnectionSetup args, RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted)
        {
            try
            {
                if (this.DebugEnabled)
                {
                    Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), @"Refreshing access token from FB plugin...");
                }

                // The token is refreshed for the identifier in the incoming args, not for nid.
                fb.RefreshAccessToken(args.NetworkIdentifier, refreshCompletion =>
                    {
                        if (onCompleted.DispatchIfError(refreshCompletion))
                        {
                            return;
                        }

                        try
                        {
                            // Either value being empty counts as a failed refresh, so NetworkID
                            // "123" with an empty Token still falls back to a full login.
                            if (refreshCompletion.Result.NetworkID.IsNullOrEmpty() || refreshCompletion.Result.Token.IsNullOrEmpty())
                            {
                                if (this.DebugEnabled)
                                {
                                    Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), @"Refreshing access token returned null token. Performing FB login...");
                                }

                                // The fallback login ends in ParseGraphProfile, so the NetworkID
                                // used below is the id from the profile query.
                                PerformLogin(loginCompletion =>
                                    {
                                        if (onCompleted.DispatchIfError(loginCompletion))
                                        {
                                            return;
                                        }

                                        nid.NetworkID = loginCompletion.Result.NetworkIdentifier.NetworkID;
                                        nid.Token = loginCompletion.Result.NetworkIdentifier.Token;
                                        if (this.DebugEnabled)
                                        {
                                            Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), @"FB login finished with nid: " + nid.NetworkID);
                                        }

                                        // The caller's args object is changed in place and
                                        // dispatched back to it. nid, args.NetworkIdentifier and
                                        // FacebookAppID all end up with the same values.
                                        args.FacebookAppID = settings.AppID;
                                        args.NetworkIdentifier.NetworkID = nid.NetworkID;
                                        args.NetworkIdentifier.Token = nid.Token;
                                        onCompleted.DispatchSuccess(args);
                                    });
                                return;
                            }

                            nid.NetworkID = refreshCompletion.Result.NetworkID;
                            nid.Token = refreshCompletion.Result.Token;

                            if (this.DebugEnabled)
                            {
                                Logger.WriteDebug(GetTag("PerformUpdateConnectionSetup"), @"Refreshing access token finished with nid: " + nid.NetworkID);
                            }

                            // This is the same write-back as the login branch, using the refreshed
                            // values.
                            args.FacebookAppID = settings.AppID;
                            args.NetworkIdentifier.NetworkID = nid.NetworkID;
                            args.NetworkIdentifier.Token = nid.Token;
                            onCompleted.DispatchSuccess(args);
                        }
                        catch (Exception exception)
                        {
                            // This catch covers work inside the refresh callback; the outer catch
                            // below covers only the synchronous RefreshAccessToken call.
                            onCompleted.DispatchError(exception, SocialProviderErrorTypes.RuntimeError);
                        }
                    });
            }
            catch (Exception exception)
            {
                onCompleted.DispatchError(exception, SocialProviderErrorTypes.RuntimeError);
            }
        }

        private void OnPerformLogin(RuntimeCompletion<FacebookSocialLoginResult, SocialProviderErrorTypes> pluginCompletion,
                                    RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted)
        {
            // The running flag is cleared before any check, so every outcome, success or failure,
            // ends the login-running state.
            isLoginRunning = false;
            var e = (RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>) null;
            // Read before the HasResult check; on the failure branches it is used only after that
            // check has passed.
            var loginArgs = pluginCompletion.Result;

            // When plugin returns an error
            if (pluginCompletion.HasRuntimeError)
            {
                e = new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(pluginCompletion.RuntimeError);
            }
            else if (!pluginCompletion.HasResult)
            {
                e = new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes
                                                          >(SocialProviderErrorTypes.RuntimeError, "NullLoginArgs from plugin!");
            }
            else if (!loginArgs.IsLoggedIn)
            {
                e = new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(SocialProviderErrorTypes.RuntimeError,
                                                                                     @"Login did not succeed!");
            }
            else if (loginArgs.AccessToken.IsNullOrEmpty())
            {
                e = new RuntimeCompletion<ConnectionSetup, SocialProviderErrorTypes>(SocialProviderErrorTypes.RuntimeError,
                                                                                     @"Login did not succeed!");
            }

            if (e != null)
            {
                var analytics = ProviderContainer.Get<AnalyticsProviderBase>();

                // Only the plugin-error branch can carry ProviderLogin, which is logged as a
                // cancel. The other three branches are built with
                // SocialProviderErrorTypes.RuntimeError, so they always log "login-failed" with
                // their message.
                if (e.RuntimeErrorType == SocialProviderErrorTypes.ProviderLogin)
                {
                    analytics.LogSocial("login-cancelled", 0, GetType().Name, null, null);
                }
                else
                {
                    analytics.LogSocial("login-failed", 0, GetType().Name, null, e.RuntimeError == null ? null : e.RuntimeError.Message);
                }

                onCompleted.DispatchError(e.RuntimeError);
                return;
            }

            // nid takes the new id and token before the profile query, so it keeps them even if
            // that query fails.
            nid.NetworkID = loginArgs.UserID;
            nid.Token = loginArgs.AccessToken;

            if (this.DebugEnabled)
            {
                Logger.WriteDebug(GetTag("OnPerformLogin"), @"FB login finished with nid: " + nid.NetworkID + Environment.NewLine + @" Querying profile...");
            }

            // The caller gets a ConnectionSetup only after this profile query and its parsing, so
            // a successful plugin login can still end in an error.
            fb.PerformGraph(QueryProfile, null, graphCompletion =>
                {
                    // A runtime error from the query goes to the caller as it is, and a reply with
                    // no result becomes InvalidResponse.
                    if (graphCompletion.HasRuntimeError)
                    {
                        onCompleted.DispatchError(graphCompletion.RuntimeError);
                        return;
                    }

                    if (!graphCompletion.HasResult)
                    {
                        onCompleted.DispatchError(null, SocialProviderErrorTypes.InvalidResponse, @"NoGraphAPIResponse");
                        return;
                    }

                    try
                    {
                        if (this.DebugEnabled)
                        {
                            Logger.WriteDebug(GetTag("OnPerformLogin"), @"Querying profile finished.");
                        }

                        ParseGraphProfile(graphCompletion.Result, onCompleted);
                    }
                    catch (Exception exception)
                    {
                        // An exception thrown while parsing reaches the caller as a RuntimeError
                        // instead of escaping the plugin callback.
                        onCompleted.DispatchError(exception, SocialProviderErrorTypes.RuntimeError);
                    }
                });
        }

        /// <summary>
        /// Fails with RuntimeError when the raw reply is empty or does not parse into a non-empty
        /// CustomTable. Otherwise the profile's id replaces the NetworkID set by the login, while
        /// the login's token is kept. A new ConnectionSetup is created from the two values.
        /// </summary>
        private void ParseGraphProfile(FacebookSocialGraphResult result, RuntimeCompletionHandler<ConnectionSetup, SocialProviderErrorTypes> onCompleted)
        {
            if (result.RawResult.IsNullOrEmpty())
            {
                onCompleted.DispatchError(null, SocialProviderErrorTypes.RuntimeError, "Null graphAPI response!");
                return;
            }

            var table = CustomTable.TryParse(result.RawResult);
            if (CustomTable.IsNullOrEmpty(table))
            {
                onCompleted.DispatchError(null, SocialProviderErrorTypes.RuntimeError, "Error parsing graphAPI response!");
                return;
            }

            // Get userID from the profile response
            nid.NetworkID = table.GetString("id", string.Empty);

            // Dispatch the callback with the connection setup
            onCompleted.DispatchSuccess(ConnectionSetup.Create(NetworkType.Facebook, nid.NetworkID, nid.Token));
        }

        #endregion
    }

}
