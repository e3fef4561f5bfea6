namespace Drarorel.ClientSDK.Crasher
{
    /// <summary>
    /// A crash reporter that <see cref="CrashManager"/> starts.
    /// </summary>
    public interface IProvider
    {
        bool IsInitialized { get; }

        void Initialize();
    }
}
