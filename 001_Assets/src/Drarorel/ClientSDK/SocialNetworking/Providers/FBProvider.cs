/*
 * Adapts the static Facebook SDK (FB) to the AbstractSocialProvider contract. The constructor
 * turns permission flags into read-permission names, Init starts the SDK and tracks a local
 * initializing flag, and Login chains the SDK login with a permissions query and a profile query.
 * On a good profile reply, SocialUser.Parse calls back into this provider's Parse, which fills the
 * user from the profile JSON and the SDK's access token. AppRequest, GetFriends, ShareLink and API
 * each forward to one SDK call and report (false, error text) or (true, response text) through
 * their callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Users;

namespace Drarorel.ClientSDK.SocialNetworking.Providers {
    public class FBProvider : AbstractSocialProvider {
        private static string TAG = "SocialNetworking FBProvider";
        /// <summary>
        /// Graph path for the login profile; the picture field's nested data.url is what Parse
        /// reads into AvatarLink.
        /// </summary>
        private const string QueryProfile = "/me?fields=id,name,email,first_name,last_name,picture.width(120).height(120)";
        /// <summary>
        /// Used only by Login, whose reply to this query is logged and not read further.
        /// </summary>
        private const string QueryPermission = "/me?permission";

        /// <summary>
        /// Set by Init and cleared only in the SDK's init callback; IsInitializing returns it.
        /// </summary>
        private bool initializing = false;
        /// <summary>
        /// Filled once by the constructor and joined with commas by Login.
        /// </summary>
        private readonly List<string> _loginPermissions = new List<string>();

        /// <summary>
        /// Each member is its own bit, so categories combine with |; ExtendedProfile is 16, and no
        /// member uses 8.
        /// </summary>
        [Flags, Serializable]
        public enum PermissionsCategory {
            PublicProfile = 1 << 0,
            AppFriends = 1 << 1,
            Email = 1 << 2,
            ExtendedProfile = 1 << 4,
            ExtendedPermissions = 1 << 5,
            OpenGraph = 1 << 6,
            Page = 1 << 7
        }

        /// <summary>
        /// Maps each supported flag to one permission name in a fixed order. With PublicProfile |
        /// Email the list is ["public_profile", "email"], and Login sends "public_profile,email".
        /// </summary>
        public FBProvider(PermissionsCategory permissions = PermissionsCategory.PublicProfile | PermissionsCategory.AppFriends | PermissionsCategory.Email) {
            if ((permissions & PermissionsCategory.PublicProfile) != 0) _loginPermissions.Add("public_profile");
            if ((permissions & PermissionsCategory.AppFriends) != 0) _loginPermissions.Add("user_friends");
            if ((permissions & PermissionsCategory.Email) != 0) _loginPermissions.Add("email");

            // Any of the four unsupported flags makes the constructor throw, even when they are
            // combined with supported ones.
            if ((permissions & PermissionsCategory.ExtendedProfile) != 0 ||
                (permissions & PermissionsCategory.ExtendedPermissions) != 0 ||
                (permissions & PermissionsCategory.OpenGraph) != 0 ||
                (permissions & PermissionsCategory.Page) != 0) {
                throw new System.NotImplementedException("Facebook Provider does not yet support this permission");
            }
        }

        public override NetworkType NetworkType {
            get { return NetworkType.FACEBOOK; }
        }

        /// <summary>
        /// A second call while the first is still pending only logs a warning and then calls
        /// FB.Init again. The hideUnity delegate receives the SDK's isGameShown flag unchanged.
        /// </summary>
        public override void Init(InitCompleted initCompleted, HideUnity hideUnity) {
            if (initializing)
                Logger.WriteWarning(TAG, "FB Initialization is running and hasn't finished yet!");

            initializing = true;
            IsLoginRunning = false;
            FB.Init(
                delegate {
                    // The flag is cleared before initCompleted runs, so the handler already sees
                    // IsInitializing as false.
                    initializing = false;
                    initCompleted();
                },
                delegate(bool isGameShown) { hideUnity(isGameShown); }
            );
        }

        /// <summary>
        /// Reports success right after FB.LogOut; fail is never called here.
        /// </summary>
        public override void Logout(LogoutSuccess success, LogoutFailed fail) {
            FB.LogOut();
            success();
        }

        /// <summary>
        /// Outcome order: an SDK error calls fail; no error but not logged in calls cancel;
        /// otherwise two Graph queries are sent without waiting on each other. Only the profile
        /// query decides between fail and success. avatarSuccess is passed to SocialUser.Parse for
        /// the avatar load.
        /// </summary>
        public override void Login(SocialUser user, LoginSuccess success, LoginFailed fail, LoginCancelled cancel, Action<bool> avatarSuccess) {
            var permissionsString = string.Join(",", _loginPermissions.ToArray());
            Logger.WriteDebug(TAG, "Login withPermissions: " + permissionsString);
            IsLoginRunning = true;
            FB.LogInWithReadPermissions(
                permissionsString,
                delegate(FBResult result) {
                    // Cleared before any outcome callback, so handlers see no login in progress.
                    IsLoginRunning = false;
                    Logger.WriteDebug(TAG, "Login callback: " + result.Text);
                    if (!String.IsNullOrEmpty(result.Error)) {
                        Logger.WriteDebug(TAG, "LoginFailed withError: " + result.Error);
                        fail(result.Error);
                    } else if (!FB.IsLoggedIn) {
                        Logger.WriteDebug(TAG, "LoginCancelled");
                        cancel();
                    } else {
                        Logger.WriteDebug(TAG, "FB.API me?permissions " + QueryPermission);
                        // Any error from this query is only logged and does not affect the login
                        // result.
                        FB.API(QueryPermission, HttpMethod.GET,
                            delegate(FBResult response) {
                                if (!string.IsNullOrEmpty(response.Error)) {
                                    Logger.WriteDebug(TAG, "FB.API me?permissions error: " + response.Error);
                                }
                                Logger.WriteDebug(TAG, "FB.API me?permissions " + response.Text);
                            }
                        );

                        Logger.WriteDebug(TAG, "FB.API " + QueryProfile);
                        // The profile query's error text goes to fail. On success the raw JSON
                        // goes to the user.
                        FB.API(QueryProfile, HttpMethod.GET,
                            delegate(FBResult profileResult) {
                                if (!string.IsNullOrEmpty(profileResult.Error)) {
                                    Logger.WriteDebug(TAG, "LoginSuccess with error: " + profileResult.Error);
                                    fail(profileResult.Error);
                                } else {
                                    Logger.WriteDebug(TAG, "LoginSuccess text" + profileResult.Text);
                                    // parsed data are in case FBProvider
                                    user.Parse(this, profileResult.Text, avatarSuccess);
                                    // Runs after user.Parse, so the user's fields are already
                                    // filled. The avatar may still be loading.
                                    success();
                                }
                            }
                        );
                    }
                }
            );
        }

        /// <summary>
        /// Copies UserId and AccessToken as filled by Parse, so it gives real values only after a
        /// successful login, plus the SDK's app id.
        /// </summary>
        public override void UpdateConnectionSetup(Data.ConnectionSetup connectionSetup, SocialUser socialUser) {
            connectionSetup.NetworkIdentifier.NetworkID = socialUser.UserId;
            connectionSetup.NetworkIdentifier.Token = socialUser.AccessToken;
            connectionSetup.FacebookAppID = FB.AppId;
        }

        /// <summary>
        /// directRequestTo is a comma-separated id list: "1,2" gives recipients ["1","2"], and an
        /// empty string leaves recipients null. A message of 60 or more characters only logs an
        /// error and is still sent; for 75 characters the log says to remove 15.
        /// </summary>
        public override void AppRequest(AppRequestCallback callback, string message, string directRequestTo) {
            int? maxRecipients = null;
            string filters = String.Empty;
            string data = "{}";
            string[] recipient = null;

            if (directRequestTo != string.Empty) {
                recipient = directRequestTo.Split(',');
            }

            if (message.Length >= 60){
                Logger.WriteError(TAG, "AppRequest ERROR The message string the recipient will see is over maximal length 60 characters! please remove " + (message.Length - 60) + " characters.");
            }

            FB.AppRequest(
                message,
                recipient,
                null,
                null,
                maxRecipients,
                data,
                filters,
                delegate(FBResult response)
                {
                    // Same result mapping as the other SDK wrappers: false with the error text, or
                    // true with the raw response text.
                    if (!String.IsNullOrEmpty(response.Error)) {
                        Logger.WriteDebug(TAG, "AppRequest callback withError: " + response.Error);
                        callback(false, response.Error);
                    } else {
                        Logger.WriteDebug(TAG, "AppRequest callback json text" + response.Text);
                        callback(true, response.Text);
                    }
                }
            );
        }

        /// <summary>
        /// Returns the /me/friends reply as raw JSON text; nothing is parsed here.
        /// </summary>
        public override void GetFriends(GetFriendsCallback callback) {
            FB.API("/me/friends", HttpMethod.GET,
                delegate(FBResult response) {
                    if (!String.IsNullOrEmpty(response.Error)) {
                        Logger.WriteDebug(TAG, "GetFriends callback withError: " + response.Error);
                        callback(false, response.Error);
                    } else {
                        Logger.WriteDebug(TAG, "GetFriends callback json text" + response.Text);
                        callback(true, response.Text);
                    }
                }
            );
        }

        /// <summary>
        /// TryGetValue sets its out value to null on a missing key, so a missing parameter reaches
        /// FB.ShareLink as null, not as the empty string set above. The dictionary itself is only
        /// read.
        /// </summary>
        public override void ShareLink(FeedCallback callback, ref Dictionary<string,string> parameters) {
            var link = string.Empty;
            var title = string.Empty;
            var description = string.Empty;
            var pictureUrl = string.Empty;
            parameters.TryGetValue("contentURL", out link);
            parameters.TryGetValue("contentTitle", out title);
            parameters.TryGetValue("contentDescription", out description);
            parameters.TryGetValue("photoURL", out pictureUrl);
            FB.ShareLink(link, title, description, pictureUrl, delegate(FBResult response)
            {
                if (!String.IsNullOrEmpty(response.Error)) {
                    Logger.WriteDebug(TAG, "Feed callback withError: " + response.Error);
                    callback(false, response.Error);
                } else {
                    Logger.WriteDebug(TAG, "Feed callback json text" + response.Text);
                    callback(true, response.Text);
                }
            });
        }

        /// <summary>
        /// Always a GET request; parameters is handed to the SDK call as its last argument.
        /// </summary>
        public override void API(string endpoint, APICallback callback, ref Dictionary<string,string> parameters) {
            FB.API(endpoint, HttpMethod.GET,
                delegate(FBResult response) {
                    if (!String.IsNullOrEmpty(response.Error)) {
                        Logger.WriteDebug(TAG, "API callback withError: " + response.Error);
                        callback(false, response.Error);
                    } else {
                        Logger.WriteDebug(TAG, "API callback json text" + response.Text);
                        callback(true, response.Text);
                    }
                }, parameters);
        }

        /// <summary>
        /// Reads the SDK's state directly, not a cached value.
        /// </summary>
        public override bool IsLoggedIn() {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Local flag from Init, unlike IsInitialized, which asks the SDK.
        /// </summary>
        public override bool IsInitializing() {
            return initializing;
        }

        public override bool IsInitialized() {
            return FB.IsInitialized;
        }

        /// <summary>
        /// Always true for this provider.
        /// </summary>
        public override bool IsAvailable() {
            return true;
        }

        /// <summary>
        /// Token and expiry come from the SDK, not from the response. An empty token is logged as
        /// an error, but parsing continues. Missing keys become empty strings. Gender and locale
        /// are not in QueryProfile's field list, so on the login path they stay empty unless the
        /// reply has them.
        /// </summary>
        public override void Parse(SocialUser user, string response) {

            user.AccessToken = FB.AccessToken;
            if (string.IsNullOrEmpty(user.AccessToken))
            {
                Logger.WriteError(TAG, "Facebook authorization token is empty");
            }
            user.AccessTokenExpiresAt = FB.AccessTokenExpiresAt;
                            var table = CustomTable.Parse(response);
                            user.Name = table.GetString("name", string.Empty);
                            user.UserId = table.GetString("id", string.Empty);
                            user.FirstName = table.GetString("first_name", string.Empty);
                            user.LastName = table.GetString("last_name", string.Empty);
                            user.Email = table.GetString("email", string.Empty);
                            user.Gender = table.GetString("gender", string.Empty);
                            user.Locale = table.GetString("locale", string.Empty);
                            // Walks the nested shape {"picture":{"data":{"url":...}}} that
                            // QueryProfile's picture field asks for.
                            user.AvatarLink = table.GetTable("picture").GetTable("data").GetString("url", string.Empty);

        }
    }
}
