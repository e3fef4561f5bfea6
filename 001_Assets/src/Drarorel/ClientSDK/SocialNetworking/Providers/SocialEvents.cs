/*
 * Holds one public event per social-provider outcome, with a matching Dispatch method for each.
 * Each Dispatch method raises its event only when it has subscribers, so a dispatch with no
 * listeners does nothing. Arguments pass through unchanged and in the same order.
 */
using System;

namespace Drarorel.ClientSDK.SocialNetworking.Providers {
    /// <summary>
    /// Callers subscribe to the events and raise them only through the Dispatch methods.
    /// </summary>
    public class SocialEvents {

        public event Action OnInitCompleted;
        public event Action<bool> OnHideUnity;

        public event Action<string> OnLoginCancelled;
        public event Action<string, string> OnLoginFailed;
        public event Action<string> OnLoginFinished;
        public event Action<string> OnLoginStarted;
        public event Action<string> OnLogoutFailed;
        public event Action OnLogoutFinished;
        public event Action OnLogoutStarted;
        /// <summary>
        /// These (bool, string) events have the same (success, text) shape as the provider
        /// callbacks in FBProvider.
        /// </summary>
        public event Action<bool,string> OnAppRequestCallback;
        public event Action<bool,string> OnGetFriendsCallback;
        public event Action<bool,string> OnFeedCallback;
        public event Action<bool,string> OnApiCallback;
        public event Action<bool> OnAvatarLoadedCallback;


        /// <summary>
        /// Each Dispatch method checks the event for null first, because raising an event with no
        /// handlers would throw.
        /// </summary>
        public void DispatchOnInitCompleted() {
            if (OnInitCompleted != null) {
                OnInitCompleted();
            }
        }

        public void DispatchOnHideUnity(bool b) {
            if (OnHideUnity != null) {
                OnHideUnity(b);
            }
        }

        public void DispatchOnLoginCancelled(string s) {
            if (OnLoginCancelled != null) {
                OnLoginCancelled(s);
            }
        }

        /// <summary>
        /// Forwards both strings in the order given.
        /// </summary>
        public void DispatchOnLoginFailed(string s1, string s2) {
            if (OnLoginFailed != null) {
                OnLoginFailed(s1,s2);
            }
        }

        public void DispatchOnLoginFinished(string s) {
            if (OnLoginFinished != null) {
                OnLoginFinished(s);
            }
        }

        public void DispatchOnLoginStarted(string s) {
            if (OnLoginStarted != null) {
                OnLoginStarted(s);
            }
        }

        public void DispatchOnLogoutFailed(string s) {
            if (OnLogoutFailed != null) {
                OnLogoutFailed(s);
            }
        }

        public void DispatchOnLogoutFinished() {
            if (OnLogoutFinished != null) {
                OnLogoutFinished();
            }
        }

        public void DispatchOnLogoutStarted() {
            if (OnLogoutStarted != null) {
                OnLogoutStarted();
            }
        }

        public void DispatchOnAppRequestCallback(bool b, string s) {
            if (OnAppRequestCallback != null) {
                OnAppRequestCallback(b, s);
            }
        }
        public void DispatchOnGetFriendsCallback(bool b, string s) {
            if (OnGetFriendsCallback != null) {
                OnGetFriendsCallback(b,s);
            }
        }

        public void DispatchOnFeedCallback(bool b, string s) {
            if(OnFeedCallback != null) {
                OnFeedCallback(b,s);
            }
        }

        public void DispatchOnApiCallback(bool b, string s) {
            if (OnApiCallback != null) {
                OnApiCallback(b, s);
            }
        }

        /// <summary>
        /// Matches the Action&lt;bool&gt; that SocialUser.UpdateAvatar calls with the avatar load
        /// result.
        /// </summary>
        public void DispatchOnAvatarLoadedCallback(bool success) {
            if (OnAvatarLoadedCallback != null) {
                OnAvatarLoadedCallback(success);
            }
        }
    }
}
