/*
 * Routes social-network requests (login, logout, invites, friends, sharing and raw API calls) to
 * registered provider instances keyed by their runtime type, and the parameterless overloads use
 * the default provider. Each request looks up the provider and forwards to it, then re-raises the
 * provider's callbacks through that provider's SocialEvents. Login first passes through CheckInit,
 * and init and login timings go to analytics. UpdateConnectionSetup lets a blocking caller wait on
 * work done by the main-thread dispatcher: init, then login if needed, then the token update,
 * after which UpdateToken signals the waiting thread. When no provider can supply a token, the
 * network identifier falls back to PreferencesBase.NidPowerguest and the setup is marked not to be
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.SocialNetworking.Providers;
using Drarorel.Data;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Net.Handlers;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.SocialNetworking;

namespace Drarorel.ClientSDK.SocialNetworking
{
    public class SocialNetworkingManager : ISocialNetworkingManager
    {
        public const string TAG = "SocialNetworking";

        /// <summary>
        /// Carries a ConnectionSetup between the thread blocked in UpdateConnectionSetup and the
        /// main-thread callbacks. The event starts unsignaled, so Wait blocks until Done is called,
        /// and IsDone lets OnUpdateConnectionSetup skip args that are already finished.
        /// </summary>
        class UpdateConnectionSetupArgs
        {
            bool saveSetup;
            bool done;
            ConnectionSetup connectionSetup;
            ManualResetEvent mre;

            public UpdateConnectionSetupArgs(ConnectionSetup connectionSetup)
            {
                // Save defaults to true here, but Done overwrites it with its own argument before
                // the event is signaled.
                this.saveSetup = true;
                this.connectionSetup = connectionSetup;
                this.mre = new ManualResetEvent(false);
            }

            public ConnectionSetup ConnectionSetup
            {
                get { return connectionSetup; }
                set { connectionSetup = value; }
            }

            public bool IsDone
            {
                get { return done; }
            }

            /// <summary>
            /// Sets Save on the setup before signaling, so the thread returning from Wait sees the
            /// final save decision. A null setup only skips that copy and is still signaled.
            /// </summary>
            public void Done(bool save)
            {
                this.done = true;
                this.saveSetup = save;

                if (connectionSetup != null)
                {
                    connectionSetup.Save = saveSetup;
                }
                mre.Set();
            }

            /// <summary>
            /// Waits with no timeout, so the caller stays blocked until some path reaches Done.
            /// </summary>
            public ConnectionSetup Wait()
            {
                mre.WaitOne();
                return connectionSetup;
            }
        }

        /// <summary>
        /// Lock object for OnUpdateConnectionSetup, so the IsDone check and the choice between
        /// token update and login run as one step.
        /// </summary>
        private object syncRoot;

        #region Providers

        private AbstractSocialProvider defaultProvider;

        /// <summary>
        /// Keyed by each instance's concrete runtime type, so at most one provider per class can be
        /// registered; Dictionary.Add throws ArgumentException for a second instance of the same
        /// type.
        /// </summary>
        private Dictionary<Type, AbstractSocialProvider> Providers = new Dictionary<Type, AbstractSocialProvider>();

        #endregion

        public SocialNetworkingManager()
        {
            syncRoot = new object();
        }

        public static SocialNetworkingManager Instance
        {
            get { return InstanceProvider.Get<ISocialNetworkingManager, SocialNetworkingManager>(); }
        }

        #region Provider

        /// <summary>
        /// 	Returns default instance
        /// </summary>
        /// <returns>Returns the SocialEvents.</returns>
        public SocialEvents Events()
        {
            // Dereferences defaultProvider directly, so this throws NullReferenceException until a
            // provider has been added as default.
            return defaultProvider.Events;
        }

        public SocialEvents Events(Type type)
        {
            return GetProvider(type).Events;
        }

        /// <summary>
        /// Adding a provider instance. Last added becomes the default
        /// </summary>
        /// <param name="instance">Instance.</param>
        /// <param name="isDefaultProvider">If set to <c>true</c> is default provider.</param>
        public void AddProvider(AbstractSocialProvider instance, bool isDefaultProvider = true)
        {
            // Runs before the default is changed, so a duplicate type throws and leaves the
            // current default as it was.
            Providers.Add(instance.GetType(), instance);
            // Because the flag defaults to true, each added provider replaces the previous default
            // unless false is passed.
            if (isDefaultProvider)
            {
                defaultProvider = instance;
            }

            // A provider that is already initialized is only registered; it gets no second Init
            // and no OnInitCompleted dispatch from here.
            if (!IsInitialized(instance))
            {
                //initialize only, if needed
                Stopwatch watch = Stopwatch.Start();
                Logger.WriteDebug(TAG, "Adding provider " + instance.GetType());
                // The completion callback raises OnInitCompleted, which any CheckInit waiter
                // subscribed to, and then logs the elapsed time and the provider's final
                // initialized state. The second callback forwards game-visibility changes as
                // OnHideUnity.
                instance.Init(() =>
                {
                    Logger.WriteDebug(TAG, "OnInitCompleted done in " + watch.ToDuration().TotalMilliseconds + " ms.");
                    instance.Events.DispatchOnInitCompleted();

                    long duration = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
                    AnalyticHelpers.LogInitialization("social-inited", duration, instance.GetType().Name, instance.IsInitialized());
                }, (isGameShown) =>
                {
                    Logger.WriteDebug(TAG, "OnHideUnity Is game showing? " + isGameShown);
                    instance.Events.DispatchOnHideUnity(isGameShown);
                });
            }
        }

        /// <summary>
        /// Current logged in user for default provider
        /// </summary>
        /// <returns>The social user in application from default provider.</returns>
        public SocialUser GetSocialUser()
        {
            return defaultProvider.User;
        }

        public SocialUser GetSocialUser(Type type)
        {
            return GetProvider(type).User;
        }
        #endregion


        #region High-Level API

        /// <summary>
        /// 	Login with the specified default provider
        /// </summary>
        /// <param name="success">success callback</param>
        /// <param name="failed">failed callback</param>
        /// <param name="cancelled">cancelled callback</param>
        /// <param name="avatarSuccess">Avatar success callback</param>
        /// <param name="payload">payload object that will be sent with events.</param>
        public void Login(Action success = null, Action<string> failed = null, Action cancelled = null,
            Action<bool> avatarSuccess = null, string payload = "")
        {
            Login(defaultProvider.GetType(), success, failed, cancelled, avatarSuccess, payload);
        }

        public void Login(Type providerType, Action success = null, Action<string> failed = null, Action cancelled = null,
            Action<bool> avatarSuccess = null, string payload = "")
        {

            // GetProvider returns null for an unregistered type, so the IsLoginRunning check then
            // throws NullReferenceException.
            var provider = GetProvider(providerType);
            // A second Login while one is running is reported to the caller as cancelled, and no
            // login events are dispatched for it.
            if (provider.IsLoginRunning)
            {
                Logger.WriteWarning(TAG, "Login is running, please call Login only once!");
                if (cancelled != null)
                {
                    cancelled();
                }
                return;
            }

            Stopwatch watch = Stopwatch.Start();
            Logger.WriteDebug(TAG, "Login() init check running...");
            // CheckInit may answer at once or only after a pending or retried init completes, so
            // all login work sits inside this callback.
            CheckInit(provider, (result) =>
            {
                if (result)
                {
                    // A null payload becomes empty for every event in the success branch, while
                    // the init-failure branch below passes the payload as given.
                    string payloadToSend = (payload == null) ? string.Empty : payload;
                    Logger.WriteDebug(TAG, "Trying to login with provider " + provider.GetType() + " PayloadToSend" + payloadToSend);
                    Events(provider.GetType()).DispatchOnLoginStarted(payloadToSend);

                    long duration = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
                    AnalyticHelpers.LogSocial("login-start", duration, provider.GetType().Name, null, null);

                    // The provider gets the current user for its type and four callbacks. Each
                    // outcome dispatches its event before the caller's callback and then logs a
                    // duration measured from the Login call, so init time is included. Avatar
                    // results are dispatched and forwarded but not logged.
                    provider.Login(GetSocialUser(provider.GetType()),
                        () =>
                        {
                            Events(provider.GetType()).DispatchOnLoginFinished(payloadToSend);
                            if (success != null)
                            {
                                success();
                            }

                            duration = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
                            AnalyticHelpers.LogSocial("login-success", duration, provider.GetType().Name, null, null);
                        }, (message) =>
                        {
                            Events(provider.GetType()).DispatchOnLoginFailed(message, payloadToSend);
                            if (failed != null)
                            {
                                failed(message);
                            }

                            duration = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
                            AnalyticHelpers.LogSocial("login-failed", duration, provider.GetType().Name, null, message);
                        }, () =>
                        {
                            Events(provider.GetType()).DispatchOnLoginCancelled(payloadToSend);
                            if (cancelled != null)
                            {
                                cancelled();
                            }

                            duration = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
                            AnalyticHelpers.LogSocial("login-cancelled", duration, provider.GetType().Name, null, null);
                        }, (s) =>
                        {
                            Events(provider.GetType()).DispatchOnAvatarLoadedCallback(s);
                            if (avatarSuccess != null)
                            {
                                avatarSuccess(s);
                            }
                        }
                    );

                }
                else
                {
                    // Reached when init did not succeed. The caller gets a failure, not a cancel,
                    // and analytics records a fixed "Init error" reason instead of this message.
                    var errorMsg = provider.GetType() + " is not initialized, please check the errors before.";
                    Logger.WriteError(TAG, errorMsg);
                    Events(provider.GetType()).DispatchOnLoginFailed(errorMsg, payload);
                    if (failed != null)
                    {
                        failed(errorMsg);
                    }

                    long duration = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
                    AnalyticHelpers.LogSocial("login-failed", duration, provider.GetType().Name, null, "Init error");
                }
            });
        }

        public void Logout(Action success)
        {
            Logout(defaultProvider.GetType(), success);
        }

        /// <summary>
        /// 	Logs the user out from social network
        /// </summary>
        public void Logout(Type providerType, Action success)
        {
            // Unlike Login, there is no init or running check; LogoutStarted is dispatched before
            // the provider is called.
            var provider = GetProvider(providerType);
            provider.Events.DispatchOnLogoutStarted();
            // On success, the cached user is deleted before LogoutFinished and the success
            // callback run. That callback is invoked without a null check. On failure, only a
            // warning and LogoutFailed follow, and success is not called.
            provider.Logout(() =>
            {
                Logger.WriteDebug(TAG, "Logout success ");
                var user = GetSocialUser(provider.GetType());
                if (user != null)
                {
                    user.DeleteUserFromLocalCache();
                }
                provider.Events.DispatchOnLogoutFinished();
                success();
            }, (message) =>
            {
                Logger.WriteWarning(TAG, "Logout failed " + message);
                provider.Events.DispatchOnLogoutFailed(message);
            });
        }

        /// <summary>
        ///  This prompts the user to invite their friends
        /// </summary>
        /// <param name="message">Message will be shown to person.</param>
        public void InviteFriends(String message, string directRequestTo = "")
        {

            InviteFriends(defaultProvider.GetType(), message, directRequestTo);
        }

        /// <summary>
        ///  This prompts the user to invite their friends
        /// </summary>
        /// <param name="message">Message will be shown to person.</param>
        public void InviteFriends(Type providerType, String message, string directRequestTo = "")
        {
            var provider = GetProvider(providerType);
            // Both branches make the same call. An empty target is sent as string.Empty, while
            // null or any other value is passed through unchanged.
            if (directRequestTo == string.Empty)
            {
                provider.AppRequest((b, text) =>
                {
                    provider.Events.DispatchOnAppRequestCallback(b, text);
                }, message, string.Empty);
            }
            else
            {
                provider.AppRequest((b, text) =>
                {
                    provider.Events.DispatchOnAppRequestCallback(b, text);
                }, message, directRequestTo);
            }
        }

        /// <summary>
        ///	Retrieves the all friends that are playing your game.
        ///	Fires the OnGetFriendsSuccess or OnGetFriendsFailed.
        /// </summary>
        public void GetFriends()
        {
            GetFriends(defaultProvider.GetType());
        }

        /// <summary>
        ///	Retrieves the all friends that are playing your game.
        ///	Fires the OnGetFriendsSuccess or OnGetFriendsFailed.
        /// </summary>
        public void GetFriends(Type providerType)
        {

            var provider = GetProvider(providerType);
            // The result reaches callers only through the OnGetFriends event; there is no direct
            // callback.
            provider.GetFriends((b, text) =>
            {
                provider.Events.DispatchOnGetFriendsCallback(b, text);
            });
        }

        /// <summary>
        /// 	Shares content as a feed
        /// </summary>
        public void ShareLink(ref Dictionary<string, string> parameters)
        {
            ShareLink(defaultProvider.GetType(), ref parameters);
        }

        /// <summary>
        /// 	Shares content as a feed
        /// </summary>
        public void ShareLink(Type providerType, ref Dictionary<string, string> parameters)
        {
            var provider = GetProvider(providerType);
            // The dictionary is passed by ref, so the provider may replace the caller's variable,
            // not just change its contents.
            provider.ShareLink((b, text) =>
            {
                provider.Events.DispatchOnFeedCallback(b, text);
            }, ref parameters);
        }

        /// <summary>
        /// 	Sends a custom request to the social provider.
        /// </summary>
        public void API(string endpoint, ref Dictionary<string, string> parameters)
        {
            API(defaultProvider.GetType(), endpoint, ref parameters);
        }

        /// <summary>
        /// 	Sends a custom request to the social provider.
        /// </summary>
        public void API(Type providerType, string endpoint, ref Dictionary<string, string> parameters)
        {
            var provider = GetProvider(providerType);
            provider.API(endpoint, (b, text) =>
            {
                provider.Events.DispatchOnApiCallback(b, text);
            }, ref parameters);
        }

        /// <summary>
        /// 	Checks if the user is currently logged in to the social network with this application
        /// </summary>
        public bool IsLoggedIn()
        {
            return defaultProvider.IsLoggedIn();
        }

        public bool IsLoggedIn(Type providerType)
        {
            var provider = GetProvider(providerType);
            return provider.IsLoggedIn();
        }

        /// <summary>
        /// Determines whether this instance is initialized.
        /// </summary>
        /// <returns><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</returns>
        public bool IsInitialized()
        {
            return IsInitialized(defaultProvider);
        }

        public bool IsInitialized(Type providerType)
        {
            var provider = GetProvider(providerType);
            return IsInitialized(provider);
        }

        /// <summary>
        /// Treats a null provider, such as an unregistered type from GetProvider, as not
        /// initialized instead of throwing.
        /// </summary>
        public bool IsInitialized(AbstractSocialProvider provider)
        {
            if (provider == null)
            {
                return false;
            }
            return provider.IsInitialized();
        }

        #endregion

        /// <summary>
        /// Finds the provider by NetworkType. If there is none, the setup is returned at once, with
        /// no wait and Save left untouched. Otherwise the work is queued on the main thread and
        /// this thread blocks in Wait until UpdateToken calls Done.
        /// </summary>
        public ConnectionSetup UpdateConnectionSetup(ConnectionSetup connectionSetup)
        {
            Logger.WriteDebug("OnUpdateConnectionSetup", "NetworkType: " + connectionSetup.NetworkIdentifier.Network);
            AbstractSocialProvider provider = GetProvider(connectionSetup.NetworkIdentifier.Network);
            if (provider == null)
            {
                Logger.WriteError("OnUpdateConnectionSetup", "Network provider for NetworkType " + connectionSetup.NetworkIdentifier.Network + " not found!");
                return connectionSetup;
            }

            var args = new UpdateConnectionSetupArgs(connectionSetup);
            ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
            {
                CheckInit(provider, (result) =>
                {
                    if (result)
                    {
                        OnUpdateConnectionSetup(args, provider);
                    }
                    else
                    {
                        // Init failure still completes the args, with the fallback identifier and
                        // Save set to false, so the blocked caller is released.
                        UpdateToken(args, null);
                    }
                });
            });

            return args.Wait();
        }

        private void OnUpdateConnectionSetup(UpdateConnectionSetupArgs args, AbstractSocialProvider provider)
        {
            lock (syncRoot)
            {
                // A done args needs no further token update, so this returns without touching it.
                if (args.IsDone)
                {
                    return;
                }

                SocialUser user = GetSocialUser(provider.GetType());
                // When the provider is logged in and the user is valid, the token is updated
                // directly. Otherwise Login runs, and success, failure and cancel each end in
                // UpdateToken; a Login already in progress arrives as cancel, so it falls back
                // too.
                if (provider.IsLoggedIn() && user.IsValid())
                {
                    UpdateToken(args, provider);
                }
                else
                {
                    Logger.WriteDebug("OnUpdateConnectionSetup", "goto login");
                    Login(provider.GetType(), () =>
                    {
                        UpdateToken(args, provider);
                    }, message =>
                    {
                        UpdateToken(args, null);
                    }, () =>
                    {
                        UpdateToken(args, null);
                    });
                }
            }
        }

        /// <summary>
        /// With a provider, the provider writes the current user's credentials into the setup and
        /// Done(true) keeps Save on. With null, NetworkIdentifier is replaced by
        /// PreferencesBase.NidPowerguest and Done(false) turns Save off.
        /// </summary>
        private void UpdateToken(UpdateConnectionSetupArgs args, AbstractSocialProvider provider)
        {
            if (provider != null)
            {
                SocialUser user = GetSocialUser(provider.GetType());
                provider.UpdateConnectionSetup(args.ConnectionSetup, user);
            }
            else
            {
                args.ConnectionSetup.NetworkIdentifier = PreferencesBase.NidPowerguest;
            }

            args.Done(provider != null);
        }

        AbstractSocialProvider GetProvider(Type type)
        {
            AbstractSocialProvider provider = null;
            Providers.TryGetValue(type, out provider);
            return provider;
        }

        /// <summary>
        /// Linear scan returning the first provider whose NetworkType matches; if several share a
        /// type, the winner depends on dictionary enumeration order.
        /// </summary>
        AbstractSocialProvider GetProvider(NetworkType networkType)
        {
            foreach (AbstractSocialProvider provider in Providers.Values)
            {
                if (provider.NetworkType == networkType)
                {
                    return provider;
                }
            }

            return null;
        }

        /// <summary>
        /// checks if the given provider is initialized.
        /// If not, initialize it
        /// </summary>
        /// <param name="result">reflects result if the provider is initialized</param>
        private void CheckInit(AbstractSocialProvider provider, Action<bool> result)
        {
            // Three cases: already initialized reports true at once; init in progress waits for
            // OnInitCompleted; otherwise Init is started again. The later two report IsInitialized
            // at that time, so a failed init reports false.
            if (provider.IsInitialized())
            {
                if (result != null)
                {
                    result(true);
                }
            }
            else
            {
                if (provider.IsInitializing())
                {
                    //not init yet... add an initCallback, and wait for it
                    Events(provider.GetType()).OnInitCompleted += () =>
                    {
                        result(provider.IsInitialized());
                    };
                }
                else
                {
                    Logger.WriteWarning(TAG, "Provider should be initialized, but is not because some error (e.g. network timeout,...). We will try init again");
                    //not init yet... should be. Lets init it.
                    provider.Init(() =>
                    {
                        result(provider.IsInitialized());
                        provider.Events.DispatchOnInitCompleted();
                    }, (isGameShown) =>
                    {
                    }
                    );
                }
            }
        }
    }


}
