/*
 * Attaches itself once to the CoroutineManager singleton's GameObject and relays Unity lifecycle
 * callbacks. Pause and resume go to the current ApplicationBase and to analytics. The pause flag
 * and per-frame updates are forwarded to the notification manager only after it reports itself
 * initialized. A resume is ignored until a pause has recorded a nonzero timestamp. Quit and
 * destroy share one end-of-app path, guarded by a flag.
 */
using Drarorel.Diagnostics;
using Drarorel.Utilities;
using UnityEngine;

namespace Drarorel.ClientSDK.Core.Internal
{
    internal class PauseManager : MonoBehaviour
    {
        public const string TAG = "PauseManager";


        private long lastPausedTime = 0;
        private bool paused;
        private bool ended;

        public static void Init()
        {
            // The GetComponent check lets Init be called repeatedly without adding a second
            // component.
            if (SingletonMono<CoroutineManager>.Instance.gameObject.GetComponent<PauseManager>() == null)
            {
                SingletonMono<CoroutineManager>.Instance.gameObject.AddComponent<PauseManager>();
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            Logger.WriteDebug(TAG, "OnApplicationPause() pauseStatus=" + pauseStatus);

            paused = pauseStatus;

            if (paused) {
                OnPause();
            } else {
                OnResume();
            }

            if (Notifications.NotificationManager.Instance != null && Notifications.NotificationManager.Instance.IsInitialized) {
                Notifications.NotificationManager.Instance.OnPause(pauseStatus);
            }
        }

        private void Update()
        {
            if (Notifications.NotificationManager.Instance != null && Notifications.NotificationManager.Instance.IsInitialized) {
                Notifications.NotificationManager.Instance.OnUpdate();
            }
        }

        /// <summary>
        /// Quit and OnDestroy share the "app-end" log and unload, which run once even when one shutdown reaches both.
        /// </summary>
        void OnApplicationQuit()
		{
		    if (ended)
		        return;
		    ended = true;
		    AnalyticHelpers.LogSdkAppStart("app-end");

		    ApplicationManager.Unload();
		}

        void OnPause()
        {
            // Stores whole seconds since startup. For example, a pause at 0.7 s stores 0, so the
            // next resume is skipped by the zero check in OnResume.
            lastPausedTime = Mathf.FloorToInt(Time.realtimeSinceStartup);

            ApplicationManager.Get<ApplicationBase>().OnPause();

            Logger.WriteDebug(TAG, "OnPause() at " + lastPausedTime);
            AnalyticHelpers.LogSdkAppStart("app-background");
		}

		void OnResume()
		{
			// A resume with no recorded pause does not reach ApplicationBase or analytics.
			if (lastPausedTime == 0)
				return;

		    ApplicationManager.Get<ApplicationBase>().OnResume();

		    AnalyticHelpers.LogSdkAppStart("app-foreground");
		}


        void OnDestroy()
        {
            // Routing through OnApplicationQuit lets the ended flag keep the unload from running
            // twice.
            OnApplicationQuit();
        }
    }
}
