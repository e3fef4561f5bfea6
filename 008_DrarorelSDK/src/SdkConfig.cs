/*
 * Holds constant strings grouped in nested structs: the SDK settings section name, version strings
 * and PlayerPrefs key names. Other files repeat the version literal instead of reading
 * ClientSDKVersion, so changing it here does not change those values.
 */
namespace Drarorel.SDK
{
    public class SdkConfig
    {
        public struct GameSettings
        {
            public const string MainSection = "SDK";
        }

        public struct General
        {
            public const string UnityVersion = "5.3";

            public const string ClientSDKVersion = "2.1.0";
        }

        public struct PlayerPrefs
        {
            public const string LocalSettings = "SdkLocalSettings";

            public const string CloudSettings = "SdkCloudSettings";
        }
    }
}
