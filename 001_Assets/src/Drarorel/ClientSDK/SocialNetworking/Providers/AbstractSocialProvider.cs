using System;
using System.Collections.Generic;
using Drarorel.Multiplayer.Users;

namespace Drarorel.ClientSDK.SocialNetworking.Providers {
    /// <summary>
    /// Base of the social network providers that <see cref="SocialNetworkingManager"/> routes to.
    /// Each provider keeps its own events and the user it signs in.
    /// </summary>
    public abstract class AbstractSocialProvider {
        public delegate void InitCompleted();
        public delegate void HideUnity(bool isGameShown);
        public delegate void LoginSuccess();
        public delegate void LoginFailed(string message);
        public delegate void LoginCancelled();
        public delegate void LogoutSuccess();
        public delegate void LogoutFailed(string message);
        public delegate void AppRequestCallback(bool success, string response);
        public delegate void GetFriendsCallback(bool success, string response);
        public delegate void FeedCallback(bool success, string response);
        public delegate void APICallback(bool success, string response);

        private readonly SocialEvents events = new SocialEvents();
        private readonly SocialUser user = new SocialUser();

        public abstract NetworkType NetworkType { get; }

        public SocialEvents Events {
            get { return events; }
        }

        /// <summary>
        /// The user signed in through this provider; Login fills it in place.
        /// </summary>
        public SocialUser User {
            get { return user; }
        }

        /// <summary>
        /// Set by the provider while its login is running.
        /// </summary>
        public bool IsLoginRunning { get; protected set; }

        public abstract void Init(InitCompleted initCompleted, HideUnity hideUnity);

        public abstract void Login(SocialUser user, LoginSuccess success, LoginFailed fail, LoginCancelled cancel, Action<bool> avatarSuccess);

        public abstract void Logout(LogoutSuccess success, LogoutFailed fail);

        public abstract void UpdateConnectionSetup(Data.ConnectionSetup connectionSetup, SocialUser socialUser);

        public abstract void AppRequest(AppRequestCallback callback, string message, string directRequestTo);

        public abstract void GetFriends(GetFriendsCallback callback);

        public abstract void ShareLink(FeedCallback callback, ref Dictionary<string, string> parameters);

        public abstract void API(string endpoint, APICallback callback, ref Dictionary<string, string> parameters);

        public abstract bool IsLoggedIn();

        public abstract bool IsInitializing();

        public abstract bool IsInitialized();

        public abstract bool IsAvailable();

        /// <summary>
        /// Fills the user from the network's profile response.
        /// </summary>
        public abstract void Parse(SocialUser user, string response);
    }
}
