/*
 * Static holder of the game's runtime environment. It stores the server type and editor flag set
 * by Initialize, and maps Unity runtime platforms to service platform ids and types. It also loads
 * config and game data bundled as Resources. The server type picks which platform XML and which
 * GameSettings JSON resource are read. GetGame and GetSDKSettings try a local cache first and fall
 * back to the bundled JSON, while GetUser consults only the cache. Until Initialize runs, the
 * server type is the enum's zero value.
 */
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Context;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;
using UnityEngine;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Data;
using Logger = Drarorel.Diagnostics.Logger;
using PlatformType = Drarorel.Principal.PlatformType;

namespace Drarorel.SDK.Runtime
{
    public class GameEnvironment
    {

        /// <summary>
        /// Maps one Unity runtime platform to a service id and type. Entries with supported set to
        /// false are left out of GetSupportedDrarorelPlatformIds.
        /// </summary>
        private struct DrarorelPlatform
        {
            /// <summary>
            /// Several runtime platforms share one id; for example, IPhonePlayer and tvOS both map
            /// to "ios".
            /// </summary>
            public string id;
            public PlatformType type;
            public bool supported;

            public DrarorelPlatform(string id, PlatformType type, bool supported = true)
            {
                this.id = id;
                this.type = type;
                this.supported = supported;
            }
        }

        /// <summary>
        /// When present, the local file takes priority over every server-specific file.
        /// </summary>
        private const string configLocal = "platform_local.xml";
        private const string configDev = "platform.xml";
        private const string configTest = "platform_test.xml";
        private const string configLive = "platform_live.xml";

        /// <summary>
        /// Base name for the per-platform game JSON resources built in GetGameResourcesPath.
        /// </summary>
        public const string settingsFile = "GameSettings";

        private static bool isEditor = false;
        internal static GameServerType gameServerType;

        /// <summary>
        /// A platform missing from this table maps to "unknown" or PlatformType.Unknown, with a
        /// warning logged.
        /// </summary>
        private static readonly Dictionary<RuntimePlatform, DrarorelPlatform> runtimePlatformIDs = new Dictionary<RuntimePlatform, DrarorelPlatform>()
		{   
		    { RuntimePlatform.Android,       new DrarorelPlatform("android", PlatformType.Android) },
			{ RuntimePlatform.IPhonePlayer,  new DrarorelPlatform("ios", PlatformType.iOS) },
			{ RuntimePlatform.tvOS,          new DrarorelPlatform("ios", PlatformType.iOS) },
			{ RuntimePlatform.OSXWebPlayer,  new DrarorelPlatform("web", PlatformType.Web, false) },
			{ RuntimePlatform.OSXEditor,     new DrarorelPlatform("unityeditor", PlatformType.Editor) },
			{ RuntimePlatform.OSXDashboardPlayer, new DrarorelPlatform("osx", PlatformType.Unknown, false) },
			{ RuntimePlatform.WindowsWebPlayer, new DrarorelPlatform("web", PlatformType.Web, false) },
			{ RuntimePlatform.WindowsEditor, new DrarorelPlatform("unityeditor", PlatformType.Editor) },
			{ RuntimePlatform.WindowsPlayer, new DrarorelPlatform("win", PlatformType.Unknown, false) },
			{ RuntimePlatform.WP8Player, new DrarorelPlatform("wp", PlatformType.WindowsPhone) },
			{ RuntimePlatform.MetroPlayerARM, new DrarorelPlatform("wp", PlatformType.WindowsPhone) },
			{ RuntimePlatform.MetroPlayerX64, new DrarorelPlatform("wp", PlatformType.WindowsPhone) },
			{ RuntimePlatform.MetroPlayerX86, new DrarorelPlatform("wp", PlatformType.WindowsPhone) },
        };


        public static GameServerType CurrentGameServerType
        {
            get { return gameServerType; }
        }

        /// <summary>
        /// Lower-cased enum name, e.g. Test gives "test".
        /// </summary>
        public static string CurrentEnvironment
        {
            get { return gameServerType.ToString().ToLower(); }
        }

        public static bool IsEditor
        {
            get { return isEditor; }
        }

        public static string GetCurrentDrarorelPlatformId()
        {
            return ToDrarorelPlatformKey(Application.platform);
        }

        public static Collection<string> GetSupportedDrarorelPlatformIds()
        {
            // The HashSet drops repeated ids. The supported entries collapse to four: android,
            // ios, unityeditor and wp.
            var result = new HashSet<string>();
            foreach (var item in runtimePlatformIDs)
            {
                if (item.Value.supported)
                {
                    result.Add(item.Value.id);
                }
            }
            return new Collection<string>(result);            
        }

        public static PlatformType GetCurrentDrarorelPlatformType()
        {
            return ToDrarorelPlatformType(Application.platform);
        }

        static PlatformType ToDrarorelPlatformType(RuntimePlatform platform)
        {
            DrarorelPlatform result;
            if (!runtimePlatformIDs.TryGetValue(platform, out result))
            {

                Logger.WriteWarning("GameEnvironment.ToDrarorelPlatformType", "Could not map Unity runtime platform '" + platform + "' to enum DrarorelPlatform! Defaulting to PlatformType.Unknown.");
                return PlatformType.Unknown;
            }

            return result.type;
        }

        static string ToDrarorelPlatformKey(RuntimePlatform platform)
        {
            DrarorelPlatform result;

            if (!runtimePlatformIDs.TryGetValue(platform, out result))
            {
                Logger.WriteWarning("GameEnvironment.ToDrarorelPlatformKey", "Could not map Unity runtime platform '" + platform + "' to DrarorelPlatform key! Defaulting to 'unknown'.");
                return "unknown";
            }

            return result.id;
        }

        /// <summary>
        /// Overwrites both statics; later calls replace earlier ones.
        /// </summary>
        public static void Initialize(GameServerType gameServerType, bool isEditor)
        {
            GameEnvironment.gameServerType = gameServerType;
            GameEnvironment.isEditor = isEditor;
        }

        /// <summary>
        /// Same lookup as the public overload, but also reports through source which resource name
        /// was loaded.
        /// </summary>
        internal static string LoadConfigFile(out string source)
        {
            TextAsset asset = Resources.Load(configLocal, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                string fileName = null;
                // Any server type other than Test and Live reads the development file.
                switch (gameServerType)
                {
                    case GameServerType.Test:
                        fileName = configTest;
                        break;
                    case GameServerType.Live:
                        fileName = configLive;
                        break;
                    // Dev and any unlisted server type both read the development file.
                    case GameServerType.Dev: default:
                        fileName = configDev;
                        break;
                }
                asset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
                source = fileName;
            } else
            {
                source = configLocal;
            }
            return asset.text;
        }
        /// <summary>
        /// Loads the local platform config if bundled, else the file for the current server type.
        /// </summary>
        public static string LoadConfigFile()
        {
            TextAsset asset = Resources.Load(configLocal, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                string fileName = null;
                switch (gameServerType)
                {
                    case GameServerType.Test:
                        fileName = configTest;
                        break;
                    case GameServerType.Live:
                        fileName = configLive;
                        break;
                    case GameServerType.Dev:
                    default:
                        fileName = configDev;
                        break;
                }
                asset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
            }

            return asset.text;
        }

        public static TGame GetGame<TGame, TGameProfile, TProduct, TTrophy>(string platformKey, bool useLocalCache = true)
            where TGame : ClientGame<TGameProfile, TProduct, TTrophy>, new()
            where TGameProfile : ISerializable, new()
            where TProduct : GameProduct, new()
            where TTrophy : GameTrophy, new()
        {

            TGame game;

            // The cache entry is "game" in section "SDK_Cache". A read error is logged as a
            // warning and falls through to the bundled resource.
            if (useLocalCache)
            {
                //1) Local cache
                try
                {
                    game = ContextContainer.LocalSettings.GetValue<TGame>("SDK_Cache", "game", null);
                    if (game != null)
                    {
                        return game;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.WriteWarning(ex, "GameEnvironment.GetGame", "Could not read locally stored game data...");
                }
            }

            //2) Built in resources
            var gameJson = GetGameFromResources(platformKey);
            // A missing or empty resource returns null without logging.
            if (string.IsNullOrEmpty(gameJson))
                return null;
            try
            {
                // A deserialization failure is logged, and the method then returns null.
                return Serializer.From<TGame>(ContentFormat.Json, gameJson, CommunicationSection.Instance.ProtocolVersion);
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex, "GameEnvironment.GetGame", "Could not read game data from built in Resources!");
            }

            return null;
        }

        /// <summary>
        /// Reads only the "user" entry of "SDK_Cache". Bundled resources hold no user data, so a
        /// cache miss or read error returns null.
        /// </summary>
        public static TUser GetUser<TUser>(string platformKey, bool useLocalCache = true) where TUser : UserModel, new()
        {
            // Local cache
            try
            {
                return ContextContainer.LocalSettings.GetValue<TUser>("SDK_Cache", "user", null);
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex, "GameEnvironment.GetUser", "Could not read locally stored user data...");
            }

            // no user data in resources
            return null;
        }

        public static CustomTable GetSDKSettings(string platformKey, bool useLocalCache = true)
        {

            // The cached PreferencesBase.SDKSettings is used only when non-empty; otherwise the
            // bundled file is read.
            if (useLocalCache)
            {
                //1) Local cache
                var sdkSettings = PreferencesBase.SDKSettings;
                if (CustomTable.IsNotNullOrEmpty(sdkSettings))
                {
                    return sdkSettings;
                }
            }

            return GetSDKSettingsFromResources(platformKey);            
        }

        /// <summary>
        /// Live drops the server-type suffix. For "android", Live gives "GameSettings_android.json"
        /// and Test gives "GameSettings_android_Test.json".
        /// </summary>
        public static string GetGameResourcesPath(string platformKey)
        {
            if (CurrentGameServerType == GameServerType.Live)
            {
                return settingsFile + "_" + platformKey + ".json";
            }
            else
            {
                return settingsFile + "_" + platformKey + "_" + CurrentGameServerType + ".json";
            }
        }

        static CustomTable GetSDKSettingsFromResources(string platformKey)
        {
            string source;

            // Uses the same naming as GetGameResourcesPath; for "ios" on Live it gives
            // "GameSettings_ios.json".
            if (CurrentGameServerType == GameServerType.Live)
            {
                source = settingsFile + "_" + platformKey + ".json";
            }
            else
            {
                source = settingsFile + "_" + platformKey + "_" + CurrentGameServerType + ".json";
            }

            var gameJsonAsset = Resources.Load<TextAsset>(source);
            if (gameJsonAsset != null)
            {
                // Deserialization sits outside the try, so a malformed file throws to the caller
                // instead of being logged here.
                var game = Serializer.From<CustomTable>(ContentFormat.Json, gameJsonAsset.text, CommunicationSection.Instance.ProtocolVersion);
                try
                {
                    // Walks setting, Value, Value, SDK. An exception at any step is logged and
                    // null is returned.
                    return game.GetTable("setting").GetTable("Value").GetTable("Value").GetTable("SDK");
                }
                catch (System.Exception ex)
                {
                    Logger.WriteError(ex, "GameEnvironment.GetSDKSettingsFromPayload", "Missing settings in deserializied game: " + source);
                    return null;
                }
            }

            // Reached only when the resource is missing; it logs the path that was tried.
            Logger.WriteError("GameEnvironment.GetSDKSettingsFromPayload", "Missing game settings file: " + source);

            return null;
        }

        public static string GetGameFromResources(string platformKey)
        {
            var source = GetGameResourcesPath(platformKey);
            var gameJsonAsset = Resources.Load<TextAsset>(source);
            // Returns the raw JSON text, or null when no resource exists under that name.
            return gameJsonAsset != null ? gameJsonAsset.text : null;
        }
    }
}
