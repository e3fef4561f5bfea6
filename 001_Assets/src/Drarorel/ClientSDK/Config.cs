/*
 * Holds constant version strings for the Unity engine and client SDK.
 */
namespace Drarorel.ClientSDK
{
    public class Config
    {
        public struct General
        {
            public const string UnityVersion = "5.0";
            public const string ClientSDKVersion = "1.0.5";
        }            
    }
}
