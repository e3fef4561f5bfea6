namespace Drarorel.Providers
{
    public enum ProviderForceInitializationType
    {
        /// <summary>
        /// With None the provider is not started by any of the moments listed below.
        /// </summary>
        None,
        /// <summary>
        ///     Provider will be initialized when application object initializer happens.
        /// </summary>
        OnApplicationCreate,
        /// <summary>
        ///     Provider will be automatically initialized when it is registered.
        /// </summary>
        OnProviderRegistration,
        /// <summary>
        ///     Provider will be initialized when application will start without any profile errors.
        /// </summary>
        OnApplicationStart
    }
}
