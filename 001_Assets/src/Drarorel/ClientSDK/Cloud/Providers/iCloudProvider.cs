/*
 * Cloud provider backed by native iOS functions linked into the player. Each native call is
 * wrapped so that a missing entry point is logged and replaced by a fallback value. Init starts
 * native cloud support and raises update-files with "OK" or "FAIL". On success it raises the
 * connected event, whose handler raises update-files again. For the GoogleIOS setting it also
 * activates Google Play Games. Reinit and UpdateFiles report success without any native call.
 */
namespace Drarorel.ClientSDK.Cloud.Providers
{
    using Drarorel.Diagnostics;
    using System;
    using System.Runtime.InteropServices;
    using UnityEngine;

    public class iCloudProvider : IProvider
    {
        public static string TAG = "Cloud";
        /// <summary>
        /// "__Internal" binds to functions statically linked into the iOS player, so these calls
        /// resolve only where that native code is present.
        /// </summary>
        [DllImport("__Internal")]
        private static extern bool AICloudInit(int iOSVersion);

        //returns url of cloud documents directory
        [DllImport("__Internal")]
        private static extern string AGetCloudDocumentsDirectory(bool isCloudDir);

        [DllImport("__Internal")]
        private static extern long AGetDocumentState(string fileName);

        [DllImport("__Internal")]
        private static extern void ASaveFileToCloud(string fileName, string content);

        [DllImport("__Internal")]
        private static extern void ALoadFileFromCloud(string fileName);

        private readonly CloudConfiguration configuration;
        private CloudManager manager;

        public iCloudProvider(CloudConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public void Init(CloudManager manager)
        {
            this.manager = manager;
            this.manager.Receiver.OnCloudConnected += this.HandleOnCloudConnected;
            this.manager.Receiver.OnCloudConnectedFailed += this.HandleOnCloudConnectedFailed;
            iOSVersion version = Device.Instance.iOSVersion;
            Logger.WriteDebug(TAG, "Calling AICloudInit() for iOS version " + version);
            // Stays false if the entry point is missing, so the cloud is then reported as not
            // available.
            bool success = false;
            try
            {
                success = AICloudInit((int)version);
            }
            catch (EntryPointNotFoundException ep)
            {
                Logger.WriteError(TAG, ep.Message);
            }
            Logger.WriteDebug(TAG, "Cloud is " + (success ? "available" : "not available"));
            if (this.configuration.Provider == CloudProvider.GoogleIOS)
            {
                Logger.WriteDebug(TAG, "Google play games enabled...");
                GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
                GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

                GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = configuration.EnableDebug;
                GooglePlayGames.PlayGamesPlatform.Activate();
            }

            // Raised on both outcomes, so the manager's updated flag is set even when the native
            // init fails.
            this.manager.Receiver.DispatchOnUpdateFiles(success ? "OK" : "FAIL");
            if (success)
            {
                this.manager.Receiver.DispatchOnCloudConnected(string.Empty);
            }
        }

        public void Reinit(Action<bool> finished)
        {
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
            finished(true);
        }

        public void Done()
        {
        }

        public void SaveFileToCloud(string fileName, string content)
        {
            Logger.WriteDebug(TAG, "Calling SaveFileToCloud() with fileName=" + fileName + " and content=" + content);
            try
            {
                ASaveFileToCloud(fileName, content);
            }
            catch (EntryPointNotFoundException ep)
            {
                Logger.WriteError(TAG, ep.Message);
            }
        }

        /// <summary>
        /// Starts the native load and dispatches nothing itself, unlike the Google and dummy
        /// providers, which dispatch text on every path.
        /// </summary>
        public void LoadFileFromCloud(string fileName)
        {
            Logger.WriteDebug(TAG, "Calling LoadFileFromCloud() with fileName=" + fileName);
            try
            {
                ALoadFileFromCloud(fileName);
            }
            catch (EntryPointNotFoundException ep)
            {
                Logger.WriteError(TAG, ep.Message);
            }
        }

        public bool CheckCloudAvailability()
        {
            // Reads the device flag and makes no native call.
            return Device.Instance.CloudAvailable;
        }

        public CloudManager.CloudDocumentState GetDocumentState(string fileName)
        {
            Logger.WriteDebug(TAG, "Calling GetDocumentState() iOS");
            try
            {
                long state = AGetDocumentState(fileName);
                // The native number maps by enum position, e.g. 2 becomes InConflict; a number
                // above 4 gives an enum value with no name.
                return (CloudManager.CloudDocumentState)state;
            }
            catch (EntryPointNotFoundException ep)
            {
                Logger.WriteError(TAG, ep.Message);
            }

            return CloudManager.CloudDocumentState.Unknow;
        }

        public string GetCloudDocumentsUrl()
        {
            Logger.WriteDebug(TAG, "Calling GetCloudDocumentsUrl() iOS");
            try
            {
                // Passing true selects the cloud documents directory.
                return AGetCloudDocumentsDirectory(true);
            }
            catch (EntryPointNotFoundException ep)
            {
                Logger.WriteError(TAG, ep.Message);
            }
            return string.Empty;
        }

        public void UpdateFiles(Action<bool> finished)
        {
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
            finished(true);
        }

        private void HandleOnCloudConnected(string text)
        {
            Logger.WriteDebug(TAG, "HandleOnCloudConnected() text=" + text);
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
            // For GoogleIOS, Play Games is configured and activated again here after Init already
            // did it.
            if (this.configuration.Provider == CloudProvider.GoogleIOS)
            {
                GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
                GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

                GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = configuration.EnableDebug;
                GooglePlayGames.PlayGamesPlatform.Activate();
            }
        }

        private void HandleOnCloudConnectedFailed(string text)
        {
            Logger.WriteDebug(TAG, "HandleOnCloudConnectedFailed() text=" + text);
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
        }

        public override string ToString()
        {
            // Used for CloudManager's DebugInfo; each call makes the native directory lookup.
            return string.Format("GetCloudDocumentsUrl=" + this.GetCloudDocumentsUrl());
        }
    }
}
