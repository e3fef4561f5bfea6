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
        OnApplicationStart,

        /// <summary>
        ///     The names ProviderManager checks for the moments above.
        /// </summary>
        OnRegistration = OnProviderRegistration,
        OnApplicationStarted = OnApplicationStart,

        /// <summary>
        ///     Further kinds the providers declare; ProviderManager starts Asynchronous ones (the
        ///     debug menu) with the OnApplicationStart ones, the others when first requested.
        /// </summary>
        Instant = 4,
        Always,
        Asynchronous,
        Client,
        ForceSuccessInitialized,
        OnInit,
        UnityEngine,
        UserNotLoggedIn
    }
}
