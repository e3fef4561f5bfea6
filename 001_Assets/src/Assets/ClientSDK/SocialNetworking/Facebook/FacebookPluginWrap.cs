/*
 * Carries the provider's calls to the static FB class and answers each through the given
 * completion handler. Each call that takes an SDK callback waits for it: a non-empty result.Error
 * becomes a PluginError, and otherwise the answer text is turned into a result object. Login and
 * init answers are built by CurrentSession from the SDK's session state at the time of the
 * callback. The only state the plugin keeps is the debug flag: OnProviderInit sets it, and Debug
 * checks it before logging.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.SocialNetworking.Facebook;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.SDK.Providers.SocialNetworking;
using Drarorel.SDK.Providers.SocialNetworking.Facebook;
using Facebook;

namespace Assets.ClientSDK.SocialNetworking.Facebook
{
    /// <summary>
    /// The <see cref="IFacebookPlugin"/> that the application registers: it carries the
    /// <see cref="FacebookSocialProvider"/>'s calls to the Facebook SDK (FB) and turns the SDK's
    /// answers into the provider's results.
    /// </summary>
    public class FacebookPluginWrap : IFacebookPlugin
    {
        /// <summary>
        /// Log tag for every message written by Debug.
        /// </summary>
        private const string TAG = "FacebookPluginWrap";

        /// <summary>
        /// Set only in OnProviderInit, so an Initialize that runs before OnProviderInit logs
        /// nothing.
        /// </summary>
        private bool debugEnabled;

        #region IPlugin

        /// <summary>
        /// The name the provider looks the plugin up by.
        /// </summary>
        public string Name
        {
            get { return FacebookSocialProvider.PLUGIN_NAME; }
        }

        public int Version
        {
            get { return 1; }
        }

        /// <summary>
        /// The plugin has no tick, registration or preparation work, because all of its state is
        /// read from the SDK.
        /// </summary>
        public void OnTimer()
        {
        }

        public void OnRegister()
        {
        }

        public void OnPrepare(ApplicationContext context)
        {
        }

        #endregion

        /// <summary>
        /// Read from the SDK on each access rather than cached, so it reflects the SDK's state at
        /// the moment of the call.
        /// </summary>
        public bool IsInitialized
        {
            get { return FB.IsInitialized; }
        }

        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        /// <summary>
        /// Initializes the SDK now when the settings ask for it with the provider; otherwise the
        /// provider initializes it on first use.
        /// </summary>
        public void OnProviderInit(FacebookSocialProviderSettings settings, bool isDebugEnabled, RuntimeCompletionHandler<FacebookSocialLoginResult, SocialProviderErrorTypes> onCompleted)
        {
            // The flag is stored before Initialize runs, so the "Init done" message from the init
            // callback is logged.
            this.debugEnabled = isDebugEnabled;
            if (settings.InitPluginWithProvider)
            {
                this.Initialize(settings, onCompleted);
            }
        }

        /// <summary>
        /// Answers with the session the SDK holds after its init.
        /// </summary>
        public void Initialize(FacebookSocialProviderSettings settings, RuntimeCompletionHandler<FacebookSocialLoginResult, SocialProviderErrorTypes> onCompleted)
        {
            FB.Init(
                () =>
                {
                    this.Debug("Init done, logged in: " + FB.IsLoggedIn);
                    // Init passes no permissions and no raw text, so the result carries only the
                    // login flag, the token and its expiry.
                    onCompleted.DispatchSuccess(CurrentSession(null, null));
                },
                isGameShown =>
                {
                    // OnHideUnity is optional; without it, the SDK's show and hide notifications
                    // have no effect.
                    if (settings.OnHideUnity != null)
                    {
                        settings.OnHideUnity(isGameShown);
                    }
                });
        }

        /// <summary>
        /// An SDK error is a plugin error; an answer without a session is a cancelled login.
        /// </summary>
        public void PerformLogin(FacebookSocialProviderSettings settings, RuntimeCompletionHandler<FacebookSocialLoginResult, SocialProviderErrorTypes> onCompleted)
        {
            // The permissions are joined with commas, for example public_profile and email become
            // "public_profile,email".
            string permissions = string.Join(",", settings.LoginPermissions.ToArray());
            this.Debug("Login with permissions: " + permissions);
            FB.LogInWithReadPermissions(permissions, result =>
            {
                // The error check runs first, so an answer with no error and no session (the
                // player closed the dialog) falls through to the cancelled case.
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onCompleted.DispatchError(null, SocialProviderErrorTypes.PluginError, result.Error);
                }
                else if (!FB.IsLoggedIn)
                {
                    onCompleted.DispatchError(null, SocialProviderErrorTypes.ProviderLogin, "Login cancelled.");
                }
                else
                {
                    // The reported granted permissions are the requested ones, together with the
                    // raw answer text.
                    onCompleted.DispatchSuccess(CurrentSession(settings.LoginPermissions, result.Text));
                }
            });
        }

        public void PerformLogout(FacebookSocialProviderSettings settings, RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted)
        {
            // LogOut takes no callback here, so success is dispatched right away.
            FB.LogOut();
            onCompleted.DispatchSuccess(VoidResult.Instance);
        }

        /// <summary>
        /// Answers with the token of the SDK's session; without a session the id and token are
        /// empty, which makes the provider log in again.
        /// </summary>
        public void RefreshAccessToken(NetworkIdentifier nid, RuntimeCompletionHandler<NetworkIdentifier, SocialProviderErrorTypes> onCompleted)
        {
            // Both the session and a non-empty token are needed. When loggedIn is false, the
            // answer is (Facebook, null, null); when nid is null, the id is null even while logged
            // in.
            bool loggedIn = FB.IsLoggedIn && !string.IsNullOrEmpty(FB.AccessToken);
            onCompleted.DispatchSuccess(new NetworkIdentifier(
                NetworkType.Facebook,
                loggedIn && nid != null ? nid.NetworkID : null,
                loggedIn ? FB.AccessToken : null));
        }

        public void PerformGraph(string query, Dictionary<string, string> parameters, RuntimeCompletionHandler<FacebookSocialGraphResult, SocialProviderErrorTypes> onCompleted)
        {
            // The query is always sent as GET, with the parameters passed as the last argument to
            // FB.API.
            FB.API(query, HttpMethod.GET, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onCompleted.DispatchError(null, SocialProviderErrorTypes.PluginError, result.Error);
                    return;
                }

                // When the text does not parse, the table and the list stay null, but the raw text
                // is still delivered as a success.
                CustomTable table = CustomTable.TryParse(result.Text);
                List<object> resultList = null;
                if (table != null && table.ContainsKey("data"))
                {
                    // A list answer (e.g. /me/friends) keeps its entries under "data".
                    resultList = new List<object>();
                    // The "data" entries are copied one by one into a plain object list.
                    foreach (object item in table.GetList("data"))
                    {
                        resultList.Add(item);
                    }
                }
                onCompleted.DispatchSuccess(new FacebookSocialGraphResult(null, false, result.Text, table, resultList));
            }, parameters);
        }

        public void PerformShareLink(FacebookSocialShareLinkRequestArgs args, RuntimeCompletionHandler<FacebookSocialAppRequestResult, SocialProviderErrorTypes> onCompleted)
        {
            FB.ShareLink(args.ContentUrl, args.ContentTitle, args.ContentDescription, args.PhotoUrl, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onCompleted.DispatchError(null, SocialProviderErrorTypes.PluginError, result.Error);
                    return;
                }
                // A share has no request id or recipients, so both are null.
                onCompleted.DispatchSuccess(new FacebookSocialAppRequestResult(result.Text, CustomTable.TryParse(result.Text), null, null));
            });
        }

        /// <summary>
        /// Several recipients come comma separated in <paramref name="directRequestTo"/>; an empty
        /// one lets the player choose.
        /// </summary>
        public void PerformAppRequest(string title, string message, string directRequestTo, string payload, RuntimeCompletionHandler<FacebookSocialAppRequestResult, SocialProviderErrorTypes> onCompleted)
        {
            // Recipients are split on commas without trimming, for example "12,34" becomes
            // ["12","34"]; null hands the choice to the player.
            string[] to = string.IsNullOrEmpty(directRequestTo) ? null : directRequestTo.Split(',');
            FB.AppRequest(message, to, null, null, null, payload, title, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onCompleted.DispatchError(null, SocialProviderErrorTypes.PluginError, result.Error);
                    return;
                }
                CustomTable table = CustomTable.TryParse(result.Text);
                // The request id is read from the "request" key, and is null when the answer does
                // not parse or has no such key.
                string requestID = table != null ? table.GetString("request", null) : null;
                // The split recipient array is passed back, and is null when the player chose the
                // recipients.
                onCompleted.DispatchSuccess(new FacebookSocialAppRequestResult(result.Text, table, requestID, to));
            });
        }

        /// <summary>
        /// The SDK here has no app activation event.
        /// </summary>
        public void PerformActivateApp(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted)
        {
            // Always answers with NotSupported without calling the SDK.
            onCompleted.DispatchError(null, SocialProviderErrorTypes.NotSupported, "App activation is not available.");
        }

        /// <summary>
        /// Reads the FB statics at call time, so in a callback the result reflects the SDK's state
        /// after that operation.
        /// </summary>
        private static FacebookSocialLoginResult CurrentSession(IEnumerable<string> grantedPermissions, string rawResult)
        {
            return new FacebookSocialLoginResult(null, FB.IsLoggedIn, grantedPermissions, FB.AccessToken,
                FB.AccessTokenExpiresAt, null, false, rawResult, null);
        }

        private void Debug(string message)
        {
            // Messages are dropped unless debugging was turned on through OnProviderInit.
            if (this.debugEnabled)
            {
                Logger.WriteDebug(TAG, message);
            }
        }
    }
}
