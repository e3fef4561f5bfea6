/*
 * Facebook platform kinds; Unknown is zero and the default.
 */
namespace Facebook.Unity
{
    public enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
