/*
 * Relays Unity application lifecycle callbacks as static events for pause, resume, per-frame
 * update and shutdown. A single instance is obtained through the CoroutineManager. Quitting and
 * destruction share one guarded path, so shutdown is dispatched and the application manager is
 * unloaded once.
 */
using Drarorel.ClientSDK.Core;
using Drarorel.Diagnostics;
using Drarorel.Net;
using System;
using UnityEngine;
using Drarorel.SDK.Utilities;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.SDK.Runtime
{
    public class PauseManager : MonoBehaviour
    {
        public const string TAG = "PauseManager";
        private long lastPausedTime;
        private bool paused;
        private bool ended;

        public static event Action OnDestroyed;

        public static event Action OnPaused;

        public static event Action OnResumed;

        public static event Action OnUpdate;

        /// <summary>
        /// Returns the single PauseManager component held by the CoroutineManager.
        /// </summary>
        public static PauseManager Init()
        {
            return CoroutineManager.Instance.GetSingleComponent<PauseManager>();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            this.paused = pauseStatus;
            if (this.paused)
            {
                this.OnPause();
            }
            else
            {
                this.OnResume();
            }
        }

        /// <summary>
        /// The ended flag makes OnDestroyed and ApplicationManager.Unload run once even when both
        /// quit and destroy fire.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (this.ended)
                return;
            this.ended = true;
            Helpers.Dispatch(OnDestroyed);
            ApplicationManager.Unload();
        }

        private void OnDestroy()
        {
            // This can run after OnApplicationQuit, which already dispatched and unloaded once.
            this.OnApplicationQuit();
        }

        private void OnPause()
        {
            // Stores whole seconds since startup, for example 12.8 s becomes 12. A pause within
            // the first second stores 0.
            this.lastPausedTime = Mathf.FloorToInt(Time.realtimeSinceStartup / 1f);
            Helpers.Dispatch(OnPaused);
            Logger.WriteDebug(TAG, "OnPause() lastPausedTime=" + this.lastPausedTime, null, null, LogOutputFlags.Location, null);
        }

        private void OnResume()
        {
            // A zero value means no pause has been recorded, including a pause in the first
            // second. In that case OnResumed is not dispatched.
            if (this.lastPausedTime == 0L)
            {
                Logger.WriteDebug(TAG, "OnResume() lastPausedTime==0, OnResume skipped", null, null, LogOutputFlags.Location, null);
            }
            else
            {
                Logger.WriteDebug(TAG, "OnResume() lastPausedTime=" + this.lastPausedTime, null, null, LogOutputFlags.Location, null);
                Helpers.Dispatch(OnResumed);
            }
        }

        private void Update()
        {
            Helpers.Dispatch(OnUpdate);
        }
    }
}
