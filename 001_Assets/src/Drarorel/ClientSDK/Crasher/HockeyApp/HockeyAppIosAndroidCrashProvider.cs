/*
 * Crash provider that creates a named GameObject, adds a HockeyAppAndroid component configured
 * from the provider settings, and initializes it. A settings update finds that object by name and
 * configures the component again. Failures during initialization are logged and reported as an
 * unsuccessful init.
 */
using Drarorel.Diagnostics;
using Drarorel.Providers;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.SDK.Providers.Crasher;
using UnityEngine;


namespace Drarorel.ClientSDK.Crasher.HockeyApp
{
    [ProviderRegistration(typeof(CrashProviderBase), typeof(ICrashProvider))]
    public sealed class HockeyAppIosAndroidCrashProvider : CrashProviderBase
    {
        const string GAME_OBJECT_NAME = "HockeyAppUnityAndroid";

        /// <summary>
        /// Unity allows creating GameObjects and adding components only on its main thread.
        /// </summary>
        protected override bool MainThreadRequired { get { return true; } }
        
        protected override void OnInit()
        {
            try
            {
		        GameObject go = new GameObject();
		        go.name = GAME_OBJECT_NAME;

		        var hockeyApp = go.AddComponent<global::HockeyAppAndroid>();
		        hockeyApp.appID = settings.AppID;
				hockeyApp.packageID = settings.PackageName;
				hockeyApp.autoUpload = settings.AutoUpload;
				hockeyApp.exceptionLogging = settings.ExceptionLogging;
				hockeyApp.serverURL = string.Empty;
				hockeyApp.updateManager = false;
				hockeyApp.Init();
                
                InitFinished(true);
            }
            catch (System.Exception exception)
            {
                Drarorel.Diagnostics.Logger.WriteError(exception);		
                InitFinished(false, exception.Message);
            }
        }
        
        protected override void OnUpdateSettings(CrashProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);

	        // GameObject.Find matches only active objects by name, so this relies on the object
	        // from OnInit keeping its name. If nothing is found, nothing is changed.
	        var go = GameObject.Find(GAME_OBJECT_NAME);

	        if (go != null)
	        {
	            var hockeyApp = go.GetComponent<global::HockeyAppAndroid>();
	            if (hockeyApp == null) return;

				hockeyApp.appID = settings.AppID;
				hockeyApp.packageID = settings.PackageName;
				hockeyApp.exceptionLogging = settings.ExceptionLogging;
				hockeyApp.autoUpload = settings.AutoUpload;
				hockeyApp.Init();
	        }
        }
    }
}
