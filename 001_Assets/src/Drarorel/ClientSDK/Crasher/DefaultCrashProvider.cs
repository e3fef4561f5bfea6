/*
 * Crash provider registered as the default CrashProviderBase implementation. Its initialization
 * does no setup and reports success at once.
 */
using Drarorel.SDK.Providers;
using Drarorel.SDK.Providers.Crasher;
using Drarorel.Providers;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Principal;

namespace Drarorel.ClientSDK.Crasher
{
    [Provider("Crasher", "Default", (PlatformType[])null, ProviderForceInitializationType.ForceSuccessInitialized)]
    [ProviderDefault(typeof(CrashProviderBase))]
    [ProviderRegistration(typeof(CrashProviderBase), typeof(ICrashProvider))]
    public sealed class DefaultCrashProvider : CrashProviderBase
    {
        protected override void OnInit()
        {
            InitFinished(true);
        }
    }
}
