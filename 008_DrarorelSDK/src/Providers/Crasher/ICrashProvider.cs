namespace Drarorel.SDK.Providers.Crasher
{
    using Drarorel.Providers;

    /// <summary>
    /// Crash reporting provider; it reports by itself once initialized.
    /// </summary>
    public interface ICrashProvider : IProvider
    {
    }
}
