namespace Drarorel.SDK.Providers
{
    /// <summary>
    /// Errors that <see cref="ProviderBase{TSettings}"/> reports for every provider before the
    /// provider's own code runs. The values line up with ProviderNotInitialized (1) and
    /// ProviderNotAvailable (2) of the providers' error enums, into which they are cast.
    /// </summary>
    public enum IProviderError
    {
        None,
        NotInitialized,
        InitializationFailed
    }
}
