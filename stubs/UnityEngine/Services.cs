// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Platform services a desktop player doesn't have: the social platform (no user signs in), Unity Ads
// (not supported here), the Java bridge (Android only), and the scene-management and iOS namespaces.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
        IUserProfile[] friends { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        sealed class NoUser : ILocalUser
        {
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        }

        sealed class NoPlatform : ISocialPlatform
        {
            public ILocalUser localUser { get; } = new NoUser();
        }

        /// <summary>The platform in use; by default one where nobody can sign in.</summary>
        public static ISocialPlatform Active { get; set; } = new NoPlatform();

        public static ILocalUser localUser { get { return Active.localUser; } }
    }

    /// <summary>The Java bridge exists only on Android; a desktop player has no Java VM.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject: there is no Java VM on this platform (" + className + ")");
        }

        public T Call<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public void Call(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public void CallStatic(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public T GetStatic<T>(string fieldName) { throw new PlatformNotSupportedException(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public bool pause { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>Ads aren't supported on a desktop player: never initialized, never ready.</summary>
    public static class Advertisement
    {
        public static bool isSupported { get { return false; } }
        public static bool isInitialized { get { return false; } }
        public static bool isShowing { get { return false; } }
        public static bool allowPrecache { get; set; }

        public static void Initialize(string appId, bool testMode) { }

        public static bool isReady(string zoneId) { return false; }

        /// <summary>Nothing can be shown: the callback hears Failed.</summary>
        public static void Show(string zoneId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }
}

namespace UnityEngine.Advertisements.Optional
{
    public class ShowOptionsExtended : ShowOptions
    {
        public string gamerSid { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Levels are loaded through Application.LoadLevel here; this namespace holds nothing else.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.iOS
{
    /// <summary>iOS notifications don't exist on a desktop player; this namespace holds nothing else.</summary>
    public static class NotificationServices { }
}
