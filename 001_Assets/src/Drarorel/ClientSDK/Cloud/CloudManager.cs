/*
 * Singleton front end for cloud save storage that hands every call to one provider, chosen from
 * the configuration at Init. Providers report back through a CloudReceiver component. Its
 * update-files events mark the cloud as updated, which ends the coroutine that times
 * initialization for analytics. Its file-loaded events supply the text that LoadFileFromCloud
 * waits for in a coroutine. Init must run first: before it, most calls log a warning and return
 * empty, false or Unknow, and IsCloudUpdated reports true.
 */
namespace Drarorel.ClientSDK.Cloud
{
    using Drarorel.ClientSDK.Core;
    using Drarorel.ClientSDK.Cloud.Providers;
    using Drarorel.Diagnostics;
    using Drarorel.Net.Handlers;
    using System;
    using System.Collections;
    using UnityEngine;

    public class CloudManager : Singleton<CloudManager>
    {
        public static string TAG = "Cloud";
        /// <summary>
        /// Null until Init and checked by every public call; Init returns early once it is set, so
        /// the first configuration stays in use.
        /// </summary>
        private IProvider provider = null;
        /// <summary>
        /// Cleared by Init and set by the first update-files event; LogWhenCloudIsInitialized polls
        /// it every frame.
        /// </summary>
        private bool isCloudUpdated = false;
        /// <summary>
        /// Null means a load is still awaited; HandleOnFileLoaded turns null text into an empty
        /// string, so a finished load is never null.
        /// </summary>
        private string loadedAsyncContent;
        /// <summary>
        /// The one wait that is still running; starting a new load stops the previous wait.
        /// </summary>
        private Coroutine loadedAsyncCoroutine;
        /// <summary>
        /// Loads issued but not yet answered; only the answer that brings this back to zero is
        /// stored.
        /// </summary>
        private int pendingFileLoads;

        /// <summary>
        /// One of the possible cloud document states. 
        /// iOS implementation uses <see cref="UIDocumentState"/> Xcode class
        /// </summary>
        public enum CloudDocumentState
        {
            /// <summary>
            /// Unknow has value 0 and is the fallback when no provider or state is available;
            /// iCloudProvider casts a native number straight to this enum, so member order decides
            /// the mapping.
            /// </summary>
            Unknow,
            /// <summary>
            /// The document is closed and no other special conditions apply.
            /// </summary>
            Closed,
            /// <summary>
            /// There is a version conflict that needs to be resolved.
            /// </summary>
            InConflict,
            /// <summary>
            /// An attempt to save the document to iCloud has failed.
            /// </summary>
            SavingError,
            /// <summary>
            /// editing of the document is not allowed. 
            /// </summary>
            EditingDisabled
        }

        /// <summary>
        /// Snapshot of provider.ToString(), refreshed on Logout and on each update-files event.
        /// </summary>
        public string DebugInfo { get; private set; }

        /// <summary>
        /// Null until Init adds it as a component to the CoroutineManager's GameObject.
        /// </summary>
        public CloudReceiver Receiver { get; private set; }

		public bool IsCloudUpdated
		{
			get
			{
                // With no provider nothing will ever raise an update, so this reports true and
                // waiters are not blocked.
                if (this.provider == null)
                {
                    return true;
                }
				return this.isCloudUpdated;
			}
			private set
			{
				this.isCloudUpdated = value;
			}
		}

        /// <summary>
        /// Inits the cloud manager
        /// </summary>
        /// <param name="config">Configuration.</param>
        public void Init(CloudConfiguration config)
        {
            if (this.provider != null)
            {
                return;
            }
            Stopwatch watch = Stopwatch.Start();
			// Cleared before the provider is created, because some providers raise update-files
			// synchronously inside their Init.
			this.IsCloudUpdated = false;
            this.provider = CloudProviderFactory.GetCloudProvider(config);
            Logger.WriteDebug(CloudManager.TAG, "Initialiazing... with " + this.provider.GetType().ToString());
            // The receiver is created and its handlers attached before provider.Init, since every
            // provider dispatches through manager.Receiver during Init.
            this.Receiver = SingletonMono<CoroutineManager>.Instance.gameObject.AddComponent<CloudReceiver>();
            this.Receiver.OnUpdateFiles += this.HandleOnUpdateFiles;
            this.Receiver.OnFileLoaded += this.HandleOnFileLoaded;
            this.provider.Init(this);
            // Covers only the synchronous part; the coroutine adds the time spent waiting for the
            // first update, e.g. 40 ms here plus 1.5 s there gives 1540 ms logged.
            long duration = Convert.ToInt64(watch.ToDuration().TotalMilliseconds);
            SingletonMono<CoroutineManager>.Instance.RunCoroutine(this.LogWhenCloudIsInitialized((bool success, long durationInCoroutine) =>
            {
                AnalyticHelpers.LogInitialization("cloud-inited", duration + durationInCoroutine, this.provider.GetType().Name, success);
            }));
        }

        public void Login(Action<bool> finished)
        {
            if (this.provider == null)
            {
                finished(false);
                return;
            }
            // Without a provider the callback gets false at once; otherwise the provider's Reinit
            // decides the result.
            this.provider.Reinit(finished);
        }
        
        public void Logout()
        {
            if (this.provider != null)
            {
                // The provider is kept after Done, so Login can be called again later.
                this.provider.Done();
                this.DebugInfo = this.provider.ToString();
            }
        }

        public void SaveFileToCloud(string fileName, string content)
        {
            if (provider == null)
            {
                Logger.WriteWarning(TAG, "Provider is not initialized, if you need cloud please call CloudManager.Init before");
                return;
            }

            // The provider call is queued to the main thread through the application dispatcher
            // rather than run on the caller's thread.
            ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
                {
                    this.provider.SaveFileToCloud(fileName, content);
                });
        }

        public void LoadFileFromCloud(string fileName, Action<string> finished)
        {
            if (this.provider == null)
            {
                Logger.WriteWarning(TAG, "Provider is not initialized, if you need cloud please call CloudManager.Init before");
                finished(string.Empty);
                return;
            }

            if (this.Receiver == null)
            {
                Logger.WriteWarning(TAG, "Cloud receiver is null, please call Init before");
                finished(string.Empty);
                return;
            }

            // Reset before the provider call, because a provider may answer synchronously and that
            // answer must not be cleared afterwards.
            this.loadedAsyncContent = null;
            // Counted before the request, so a synchronous answer already finds this load pending.
            this.pendingFileLoads++;
            this.provider.LoadFileFromCloud(fileName);
            // Stops the earlier wait, so the earlier caller's callback is not invoked.
            if (this.loadedAsyncCoroutine != null)
            {
                SingletonMono<CoroutineManager>.Instance.KillCoroutine(this.loadedAsyncCoroutine);
                this.loadedAsyncCoroutine = null;
            }
            // If the content arrived synchronously, the wait sees non-null text on its first check
            // and calls back at once.
            this.loadedAsyncCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(this.WaitingForAsyncFileContent(() =>
            {
               finished(this.loadedAsyncContent);
            }));            
        }

        public string GetCloudDocumentsUrl()
        {
            if (this.provider == null)
            {
                Logger.WriteWarning(CloudManager.TAG, "Provider is not initialized, if you need cloud please call CloudManager.Init before");
                return string.Empty;
            }

            return this.provider.GetCloudDocumentsUrl();
        }

        public bool CheckCloudAvailability()
        {
            // Reports false with no warning when Init has not run.
            if (this.Receiver == null)
            {
                return false;
            }

            if (this.provider == null)
            {
                Logger.WriteWarning(CloudManager.TAG, "Provider is not initialized, if you need cloud please call CloudManager.Init before");
                return false;
            }

            return this.provider.CheckCloudAvailability();
        }

        public CloudDocumentState GetDocumentState(string fileName)
        {
            if (this.provider == null)
            {
                Logger.WriteWarning(TAG, "Provider is not initialized, if you need cloud please call CloudManager.Init before");
                return CloudDocumentState.Unknow;
            }
            return this.provider.GetDocumentState(fileName);
        }

        public void UpdateFiles(Action<bool> finished)
        {
            if (this.provider == null)
            {
                Logger.WriteWarning(TAG, "Provider is not initialized, if you need cloud please call CloudManager.Init before");
                return;
            }
            this.provider.UpdateFiles(finished);
        }

        /// <summary>
        /// Polls once per frame until HandleOnFileLoaded stores text, then runs the callback.
        /// </summary>
        private IEnumerator WaitingForAsyncFileContent(Action finished)
        {
            while (this.loadedAsyncContent == null)
            {
                yield return null;
            }
            finished();
        }

        private void HandleOnUpdateFiles(string fileStatus)
        {
            Logger.WriteDebug(CloudManager.TAG, "HandleOnUpdateFiles() fileStatus=" + fileStatus);
            if (this.provider != null)
            {
                this.DebugInfo = this.provider.ToString();
            }
			// Also ends LogWhenCloudIsInitialized on its next frame.
			this.IsCloudUpdated = true;
        }

        private void HandleOnFileLoaded(string content)
        {
            Logger.WriteDebug(CloudManager.TAG, "HandleOnFileLoaded() with content=" + content);
            // Null is the waiting marker for WaitingForAsyncFileContent, so it is replaced to let
            // the wait end.
            if (content == null)
            {
                content = string.Empty;
            }
            // For example, loads A then B set this to 2; A's answer brings it to 1 and is dropped,
            // B's brings it to 0 and is stored. An unrequested answer at 0 is stored as well.
            if (this.pendingFileLoads > 0)
            {
                this.pendingFileLoads--;
            }
            // Results of earlier loads that are still outstanding belong to dropped waiters.
            if (this.pendingFileLoads > 0)
            {
                return;
            }
            this.loadedAsyncContent = content;
        }

        private IEnumerator LogWhenCloudIsInitialized(Action<bool, long> onInitCompleted)
        {
            // Time.time is frame time in seconds, so the measured span has frame granularity.
            float initStartTime = Time.time;
            while (!IsCloudUpdated)
            {
                yield return null;
            }
            float duration = Time.time - initStartTime;
            // The seconds are converted to milliseconds for the analytics callback, e.g. 1.5 s
            // becomes 1500; success is always reported as true.
            Logger.WriteDebug(CloudManager.TAG, string.Format("Cloud was initialized in {0:F1} s.", duration));
            //GA Analytics
            onInitCompleted(true, (long)(duration*1000));
        }
    }
}
