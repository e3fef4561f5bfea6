// Stands in for the Facebook SDK for Unity (the FB entry point, FBResult, Facebook.HttpMethod).
// There is no Facebook account on this machine: init completes, sign-in answers with an error, and
// every Graph, request and share call answers that no one is signed in. Answers come at once.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public enum HttpMethod
    {
        GET
    }

    /// <summary>
    /// The answer to a call: Error is set when it failed, Text holds the answer's body.
    /// </summary>
    public class FBResult
    {
        public FBResult(string text, string error)
        {
            Text = text;
            Error = error;
        }

        public string Text { get; private set; }

        public string Error { get; private set; }
    }

    public static class FB
    {
        private const string NoAccount = "No Facebook account is available on this machine";
        private const string NotLoggedIn = "Not logged in to Facebook";

        public static bool IsInitialized { get; private set; }

        /// <summary>Always false: no one can sign in.</summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>No Facebook app is configured here.</summary>
        public static string AppId
        {
            get { return string.Empty; }
        }

        /// <summary>Empty while no one is signed in.</summary>
        public static string AccessToken
        {
            get { return string.Empty; }
        }

        public static DateTime AccessTokenExpiresAt
        {
            get { return DateTime.MinValue; }
        }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(string permissions, Action<FBResult> callback)
        {
            Answer(callback, NoAccount);
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, Action<FBResult> callback, Dictionary<string, string> formData = null)
        {
            Answer(callback, NotLoggedIn);
        }

        public static void AppRequest(string message, string[] to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<FBResult> callback)
        {
            Answer(callback, NotLoggedIn);
        }

        public static void ShareLink(string contentURL, string contentTitle, string contentDescription, string photoURL, Action<FBResult> callback)
        {
            Answer(callback, NotLoggedIn);
        }

        private static void Answer(Action<FBResult> callback, string error)
        {
            if (callback != null)
            {
                callback(new FBResult(string.Empty, error));
            }
        }
    }
}
