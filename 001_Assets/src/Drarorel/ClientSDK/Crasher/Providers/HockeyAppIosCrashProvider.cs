/*
 * The iOS crash provider configures the shared HockeyAppIOS component: anonymous authentication,
 * the given app id, auto upload and exception logging on, server URL and secret empty, and update
 * manager off. It then calls Init.
 */
using UnityEngine;
using Drarorel.ClientSDK;
using Drarorel.ClientSDK.Core;

namespace Drarorel.ClientSDK.Crasher.Providers
{
    public class HockeyAppIosCrashProvider : IProvider
    {
        string appId;

        public bool IsInitialized { get; set; }

        public HockeyAppIosCrashProvider(string appId)
        {
            this.appId = appId;
        }

        public void Initialize()
        {
            // SingletonMono finds an existing HockeyAppIOS component or creates one, so repeated
            // calls reuse the same component.
            HockeyAppIOS hockeyApp = SingletonMono<HockeyAppIOS>.Instance;

            hockeyApp.authenticatorType = HockeyAppIOS.AuthenticatorType.Anonymous;
            hockeyApp.appID = appId;
            hockeyApp.autoUpload = true;
            hockeyApp.exceptionLogging = true;

            hockeyApp.serverURL = string.Empty;
            hockeyApp.secret = string.Empty;
            hockeyApp.updateManager = false;
            hockeyApp.Init();

            IsInitialized = true;
        }
    }
}
