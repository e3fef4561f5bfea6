/*
 * Placeholder provider that stores nothing but answers right away, so CloudManager's waits still
 * end. Init, Reinit and UpdateFiles raise update-files synchronously, marking the cloud as
 * updated. Loads return empty text, availability is false and document state is Unknow.
 */
namespace Drarorel.ClientSDK.Cloud.Providers
{
    using Drarorel.Diagnostics;
    using System;

    public class DummyProvider : IProvider
    {
        public static string TAG = "Cloud";
        private CloudManager manager;

        public void SaveFileToCloud(string fileName, string content)
        {
        }

        public void LoadFileFromCloud(string fileName)
        {
            // Dispatched synchronously, so the manager's load already holds empty text before its
            // wait coroutine starts.
            this.manager.Receiver.DispatchOnFileLoaded(string.Empty);
        }

        public string GetCloudDocumentsUrl()
        {
            return string.Empty;
        }

        public void Init(CloudManager manager)
        {
            this.manager = manager;
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
        }

        public void Reinit(Action<bool> finished)
        {
            // The finished callback is invoked right after the update is dispatched.
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
            finished(true);
        }

        public void Done()
        {
        }

        public bool CheckCloudAvailability()
        {
            return false;
        }

        public CloudManager.CloudDocumentState GetDocumentState(string fileName)
        {
            return CloudManager.CloudDocumentState.Unknow;
        }

        public void UpdateFiles(Action<bool> finished)
        {
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
            finished(true);
        }
    }
}
