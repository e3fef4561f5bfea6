/*
 * A crash provider that creates a GameObject and attaches a HockeyAppAndroid component. It sets
 * the app and package ids from the constructor, turns on auto upload, exception logging and the
 * update manager, clears the server URL, and then calls Init.
 */
using System;
using UnityEngine;

namespace Drarorel.ClientSDK.Crasher.Providers
{
    public class HockeyAppAndroidCrashProvider : IProvider
    {
        string appId;
        string packageId;

        public bool IsInitialized { get; set; }

        public HockeyAppAndroidCrashProvider(string appId, string packageId)
        {
            this.appId = appId;
            this.packageId = packageId;
        }

        public void Initialize()
        {
            // Each call creates a new GameObject; CrashManager calls Initialize only while the
            // provider reports not initialized.
            var crashCallBackObj = new GameObject();
            crashCallBackObj.name = "HockeyAppUnityAndroid";
            var hockeyApp = crashCallBackObj.AddComponent<HockeyAppAndroid>();

            hockeyApp.appID = appId;
            hockeyApp.packageID = packageId;
            hockeyApp.autoUpload = true;
            hockeyApp.exceptionLogging = true;

            hockeyApp.serverURL = String.Empty;
            hockeyApp.updateManager = true;
            hockeyApp.Init();

            // The flag is set only after Init returns, so if Init throws it stays false.
            IsInitialized = true;
        }

    }
}
