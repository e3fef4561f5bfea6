// Stands in for the Facebook SDK for Unity (the FB entry point, FBResult, Facebook.HttpMethod).
// There is no Facebook account on this machine: init completes and, until a test's own call gives it an account
// (SetAccount), sign-in answers with an error and every Graph, request and share call answers that no one is signed
// in. With an account, sign-in opens a session for it and the Graph answers its profile. Answers come at once.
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
        private const string NoDialog = "No Facebook dialog is available on this machine";

        private static string userID, userName, token;

        public static bool IsInitialized { get; private set; }

        /// <summary>True while a session is open (only after a sign-in with an account a test has set).</summary>
        public static bool IsLoggedIn
        {
            get { return token != null; }
        }

        /// <summary>No Facebook app is configured here.</summary>
        public static string AppId
        {
            get { return string.Empty; }
        }

        /// <summary>Empty while no one is signed in.</summary>
        public static string AccessToken
        {
            get { return token ?? string.Empty; }
        }

        public static DateTime AccessTokenExpiresAt { get; private set; }

        /// <summary>
        /// A test's own call: the account that signs in from now on (its id and name); a null id takes the account
        /// away and closes its session.
        /// </summary>
        public static void SetAccount(string id, string name)
        {
            userID = id;
            userName = name;
            if (id == null)
            {
                LogOut();
            }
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
            if (userID == null)
            {
                Answer(callback, NoAccount);
                return;
            }
            token = Guid.NewGuid().ToString("N");
            AccessTokenExpiresAt = DateTime.UtcNow.AddHours(2);
            Reply(callback, "{\"user_id\":" + Quote(userID) + ",\"access_token\":" + Quote(token) + ",\"granted_permissions\":" + Quote(permissions ?? "") + "}");
        }

        public static void LogOut()
        {
            token = null;
            AccessTokenExpiresAt = DateTime.MinValue;
        }

        /// <summary>The signed-in account's profile ("/me..."); any other query fails.</summary>
        public static void API(string query, HttpMethod method, Action<FBResult> callback, Dictionary<string, string> formData = null)
        {
            if (!IsLoggedIn)
            {
                Answer(callback, NotLoggedIn);
            }
            else if (query == "/me" || query.StartsWith("/me?"))
            {
                Reply(callback, Person(userID, userName));
            }
            else
            {
                Answer(callback, "Unknown query " + query);
            }
        }

        public static void AppRequest(string message, string[] to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<FBResult> callback)
        {
            Answer(callback, IsLoggedIn ? NoDialog : NotLoggedIn);
        }

        public static void ShareLink(string contentURL, string contentTitle, string contentDescription, string photoURL, Action<FBResult> callback)
        {
            Answer(callback, IsLoggedIn ? NoDialog : NotLoggedIn);
        }

        private static string Person(string id, string name)
        {
            return "{\"id\":" + Quote(id) + ",\"name\":" + Quote(name ?? "") + "}";
        }

        private static string Quote(string s)
        {
            return System.Text.Json.JsonSerializer.Serialize(s);
        }

        private static void Answer(Action<FBResult> callback, string error)
        {
            if (callback != null)
            {
                callback(new FBResult(string.Empty, error));
            }
        }

        private static void Reply(Action<FBResult> callback, string text)
        {
            if (callback != null)
            {
                callback(new FBResult(text, null));
            }
        }
    }
}
