// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Application: a desktop player that is playing; levels and Quit go through the frame loop (Headless.Engine).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
        MetroPlayerX86 = 18, WSAPlayerX86 = 18, MetroPlayerX64 = 19, WSAPlayerX64 = 19, MetroPlayerARM = 20, WSAPlayerARM = 20,
        WP8Player = 21, tvOS = 31
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum StackTraceLogType { None = 0, ScriptOnly = 1, Full = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static int s_loadedLevel;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            // Both events run here, synchronously on whatever thread logs, whereas Unity raises
            // logMessageReceived on the main thread only.
            LogCallback threaded = logMessageReceivedThreaded, main = logMessageReceived;
            if (threaded != null) threaded(condition, stackTrace, type);
            if (main != null) main(condition, stackTrace, type);
        }

        /// <summary>
        /// Fixed values: the platform is always LinuxPlayer, isPlaying always true and isEditor
        /// always false, whatever machine runs it, while Unity reports the actual player.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static StackTraceLogType stackTraceLogType { get; set; } = StackTraceLogType.ScriptOnly;

        /// <summary>The player's version (the host may set it; "1.0" otherwise).</summary>
        public static string version { get; set; } = "1.0";

        /// <summary>
        /// The running program's own folder, not a player Data folder as in Unity.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Headless.Engine.PersistentDataPath); return Headless.Engine.PersistentDataPath; }
        }

        /// <summary>A Cache folder in the program's data folder, so each program (each test's second program too) has its own.</summary>
        public static string temporaryCachePath
        {
            get { string p = Path.Combine(Headless.Engine.PersistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string english = CultureInfo.CurrentUICulture.EnglishName;
                foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage)))
                    if (l != SystemLanguage.Unknown && english.StartsWith(l.ToString(), StringComparison.Ordinal)) return l;
                return CultureInfo.CurrentUICulture.Name.Length == 0 ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        public static int loadedLevel { get { return s_loadedLevel; } }
        public static string loadedLevelName { get { return Headless.Engine.SceneName(s_loadedLevel); } }

        public static void LoadLevel(int index) { Headless.Engine.RequestLevel(index); }

        public static void LoadLevel(string name)
        {
            int i = Headless.Engine.SceneIndex(name);
            if (i < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            else Headless.Engine.RequestLevel(i);
        }

        public static void Quit() { Headless.Engine.RequestQuit(); }

        /// <summary>Headless: there is no browser to open, so the address is kept (Engine.OpenedUrls) and logged.</summary>
        public static void OpenURL(string url)
        {
            Headless.Engine.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }
}
