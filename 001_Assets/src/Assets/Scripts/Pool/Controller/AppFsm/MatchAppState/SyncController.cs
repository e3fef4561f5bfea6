/*
 * Tracks a connection loss and resume for a screen, showing and hiding the bad-connection and sync
 * indicators and exposing whether a sync is in progress. OnLostConnection starts a short buffered
 * coroutine that calls WaitForResume, which raises the flag; OnResumeFinished clears it, cancels
 * any pending buffered start and schedules a coins and daily-challenge refresh.
 */
using System.Collections;
using  UnityEngine;
using Drarorel.ClientSDK.Core;

namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
    public class SyncController
    {
        #region FIELDS

        /// <summary>
        /// Seconds to wait after a resume before refreshing free coins and the daily challenge.
        /// </summary>
        protected const float UPDATE_DELAY = 5;
        /// <summary>
        /// Seconds between a lost connection and entering sync mode; at 0 the sync starts after the
        /// coroutine's zero-length wait.
        /// </summary>
        protected const float LOST_CONNECTION_BUFFER_TIME = 0f;

        protected AbstractViewScreen screen;
        protected bool isSyncInProgress;

        protected Coroutine initSyncCoroutine;

        #endregion

        public SyncController(AbstractViewScreen screen)
        {
            this.screen = screen;
        }

        public bool IsSyncInProgress {
            get { return isSyncInProgress; }
        }

        public virtual void Destroy()
        {
        }
       
        #region METHODS
        
        public virtual void OnLostConnection()
        {
            // Starting a new coroutine overwrites the field without killing an earlier one.
            initSyncCoroutine = CoroutineManager.Instance.RunCoroutine(WaitBeforeSyncInit(), null);
            screen.ShowBadConnection();
        }

        public virtual void WaitForResume()
        {
            isSyncInProgress = true;
            screen.ShowSync();
            screen.HideBadConnection();
        }


        /// <summary>
        /// Killing and clearing initSyncCoroutine here stops a resume that finishes before the
        /// buffer elapses from switching sync mode back on.
        /// </summary>
        public virtual void OnResumeFinished(System.TimeSpan suspendDuration)
        {
            isSyncInProgress = false;
            screen.HideBadConnection();
            screen.HideSync();

            //update money after connection resumed 
            Assets.Scripts.Utils.DelayedActions.WaitFor(UPDATE_DELAY, () => {
                Pool.Service.Platform.GameMsgProvider.UpdateFreeCoins();
                Pool.Service.Platform.GameMsgProvider.UpdateDailyChallenge();
            }
            );

            if (initSyncCoroutine != null) {
                CoroutineManager.Instance.KillCoroutine(initSyncCoroutine);
            }
            initSyncCoroutine = null;

        }

        /// <summary>
        /// The null check skips WaitForResume when OnResumeFinished has already cleared the field
        /// during the wait.
        /// </summary>
        private IEnumerator WaitBeforeSyncInit()
        {
            yield return new WaitForSeconds(LOST_CONNECTION_BUFFER_TIME);
            if (initSyncCoroutine != null) {
                WaitForResume();
                initSyncCoroutine = null;
            }
        }

        #endregion
    }
}
