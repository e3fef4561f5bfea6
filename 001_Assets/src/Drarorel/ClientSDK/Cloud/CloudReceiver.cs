/*
 * MonoBehaviour that turns provider callbacks into C# events for the cloud layer. Each Dispatch
 * method raises its matching event, and does nothing when no handler is attached.
 */
namespace Drarorel.ClientSDK.Cloud
{
    using UnityEngine;
    using Drarorel.Diagnostics;

    public class CloudReceiver : MonoBehaviour
    {
        public static string TAG = "Cloud";

        /// <summary>
        /// CloudManager subscribes to this event and OnFileLoaded; the two connection events are
        /// subscribed by the Google and iCloud providers.
        /// </summary>
        public event System.Action<string> OnUpdateFiles;

        public event System.Action<string> OnFileLoaded;

        public event System.Action<string> OnCloudConnected;

        public event System.Action<string> OnCloudConnectedFailed;

        public void DispatchOnUpdateFiles(string fileStatus)
        {
            if (OnUpdateFiles != null)
            {
                OnUpdateFiles(fileStatus);
            }
        }

        public void DispatchOnFileLoaded(string text)
        {
            if (OnFileLoaded != null)
            {
                OnFileLoaded(text);
            }
        }

        public void DispatchOnCloudConnected(string text)
        {
            if (OnCloudConnected != null)
            {
                OnCloudConnected(text);
            }
        }

        public void DispatchOnCloudConnectedFailed(string text)
        {
            if (OnCloudConnectedFailed != null)
            {
                OnCloudConnectedFailed(text);
            }
        }
    }
}
