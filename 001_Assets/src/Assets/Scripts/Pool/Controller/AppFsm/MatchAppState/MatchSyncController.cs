/*
 * Keeps a match's turn clock aligned with the server after the app resumes or the physics state is
 * reverted. On resume it pauses the clock and playback, sends a sync request tagged with a
 * timestamp, and starts a safety timer that asks for an app restart if no matching reply comes. A
 * matching reply either waits out the rest of the turn-start playback animation or allows
 * finishing at once. Finishing is retried on every match state change and is always allowed at
 * match end. It forces ball positions, hides the sync screen, recomputes the elapsed turn time
 * from server-side times and resumes the clock.
 */
using System;
using System.Collections;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Utils;
using Facebook.Unity;
using Drarorel.ClientSDK.Core;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Users;
using Drarorel.Net;
using Drarorel.SDK;
using UnityEngine;
using Logger = Drarorel.Diagnostics.Logger;

namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
	public class MatchSyncController : SyncController
	{
		public Action OnSyncStarted;
		public Action OnSyncFinished;
		
		private MatchFsm matchFsm;
		private MatchTurnModel turnModel;
		/// <summary>
		/// Token of the latest sync request; replies carrying any other value are ignored, so a
		/// reply to an older request cannot finish the current sync.
		/// </summary>
		private long binaryTimestamp;
		private DateTime serverTurnStartTime;
		private DateTime localTurnStartTime;
		private DateTime serverTurnStartConfirmTime;
		private DateTime serverSyncArrivedTime;
		private DateTime localSyncArrivedTime;
		private float playbackAnimationSeconds;
		/// <summary>
		/// Set only once the reply has arrived and any remaining playback or revert delay is over;
		/// MatchEnd bypasses it.
		/// </summary>
		private bool canFinishSync = false;
		private Coroutine revertingFinishCoroutine;
		private Coroutine playbackFinishCoroutine;
		private Coroutine safetySyncArriveCoroutine;

		public MatchSyncController(MatchScreen screen, MatchFsm matchFsm, MatchTurnModel turnModel) : base(screen)
		{ 
			this.screen = screen;
			this.matchFsm = matchFsm;
			this.matchFsm.OnStateChange += HandleMatchStateChanged;
			this.turnModel = turnModel;
		}
		
		public virtual void Destroy()
		{
			ResetSyncTimout();
		}
		
		public override void WaitForResume()
		{
			base.WaitForResume();

			// Freezes the turn clock, playback and aiming while suspended; finishing stays blocked
			// until a fresh reply arrives.
			canFinishSync = false;
			turnModel.StopTime();
			Pool.Observer.FireEvent(new StopPlaybackEvent());
			Pool.Observer.FireEvent(new AimStoppedEvent());
		}

		public override void OnResumeFinished(TimeSpan suspendDuration)
		{
			if (!isSyncInProgress) return;
			
			// Clearing this handle makes a still-running FinishRevert skip its finishing step,
			// since the resume now needs a server reply.
			revertingFinishCoroutine = null;
			canFinishSync = false;

			// At match end the sync finishes at once, without a server round trip.
			if (matchFsm.State == MatchState.MatchEnd)
			{
				SetSyncFinished();
			}
			else
			{
				screen.ShowSync();
				screen.HideBadConnection();

				binaryTimestamp = DateTime.Now.ToBinary();

				MatchSyncData data = new MatchSyncData();
				data.BinaryTimestamp = binaryTimestamp;
				Pool.Service.Platform.Context.RoomManager.SendSync(data);

				ResetSyncTimout();
				safetySyncArriveCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(SafetySyncArriveCheck());
				
				if (OnSyncStarted != null)
				{
					OnSyncStarted();
				}
			}
		}

		public void HandleReceivedSync(MatchSyncData data, DateTime arriveTime)
		{
			if (data.BinaryTimestamp == binaryTimestamp)
			{
				serverSyncArrivedTime = arriveTime;
				localSyncArrivedTime = DateTime.UtcNow;
				ResetSyncTimout();

				if (matchFsm.State == MatchState.TurnStartInited)
				{
					// Example: a 5 s playback whose reply arrived 3.2 s after the server turn
					// start leaves 1.8 s to wait; if 6 s had passed, the negative remainder is
					// clamped to 0.
					float realTurnStartToArrivedDuration = (float)(serverSyncArrivedTime - serverTurnStartTime).TotalSeconds;
					float durationLeft = playbackAnimationSeconds - realTurnStartToArrivedDuration;
					playbackFinishCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(WaitForAnimationFinish(Math.Max(durationLeft, 0f)));
				}
				else
				{
					canFinishSync = true;
					CheckAndFinishSync(matchFsm.State);
				}
			}
			else
			{
				Logger.WriteDebug("SyncController.HandleReceivedSync", "Wrong timestamp");
			}
		}

		public void HandleTurnStart(TurnStartServerEvent turnStartEvent)
		{
			serverTurnStartTime = turnStartEvent.Time;
			localTurnStartTime = DateTime.UtcNow;
			playbackAnimationSeconds = turnStartEvent.Data.AnimationDuration;
		}

		public void HandleTurnStartConfirm(DateTime arriveTime)
		{
			serverTurnStartConfirmTime = arriveTime;

			if (isSyncInProgress)
			{
				turnModel.SetTime(0f);
			}
		}
		
		public void HandleTurnStartConfirmRequest()
		{
			// Estimates the confirm time on the server clock as the server turn start plus the
			// local time since HandleTurnStart; e.g. a start at 12.0 s with 0.7 s elapsed locally
			// gives 12.7 s.
			serverTurnStartConfirmTime = serverTurnStartTime + (DateTime.UtcNow - localTurnStartTime);
		}

		public void RevertPhysicsState()
		{
			Pool.Observer.FireEvent(new StopPlaybackEvent());
			Pool.Model.Physics.ReInit(Pool.Model.Match.Balls);

			// A revert during an ongoing sync only resets physics; otherwise it starts its own
			// sync, which FinishRevert may finish after 2 s.
			if (!isSyncInProgress)
			{
				isSyncInProgress = true;
				canFinishSync = false;
				screen.ShowSync();

				Pool.Observer.FireEvent(new BallPositionsForcedEvent());

				revertingFinishCoroutine = SingletonMono<CoroutineManager>.Instance.StartCoroutine(FinishRevert());
			}
		}

		private void CheckAndFinishSync(MatchState state)
		{
			if (isSyncInProgress && (canFinishSync || state == MatchState.MatchEnd))
			{
                SetSyncFinished();
			}
		}

	    private void SetSyncFinished()
	    {
	        Pool.Observer.FireEvent(new BallPositionsForcedEvent());

	        isSyncInProgress = false;
	        screen.HideSync();
			screen.HideBadConnection();

            // Skipped while an AI opponent's turn is running, in which case the clock is only
            // resumed.
            if (!(matchFsm.State == MatchState.OpponentTurnStarted && Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Match.GetOpponent().UserID)))
            {
                // Elapsed turn time = server arrival of the reply + local time since it arrived −
                // server confirm time; e.g. confirm at 10 s, reply at 14 s, finished 0.5 s later
                // gives 4.5 s.
                TimeSpan localSyncArriveToNowDuration = DateTime.UtcNow - localSyncArrivedTime;
                turnModel.SetTime((float)(serverSyncArrivedTime + localSyncArriveToNowDuration - serverTurnStartConfirmTime).TotalSeconds);
            }
	        turnModel.ResumeTime();

            ResetSyncTimout();

            if (OnSyncFinished != null)
            {
                OnSyncFinished();
            }
	    }

	    /// <summary>
	    /// Every state change retries finishing, which is how reaching MatchEnd ends a sync.
	    /// </summary>
	    private void HandleMatchStateChanged(MatchState oldState, MatchState newState)
		{
			CheckAndFinishSync(newState);
		}

		private IEnumerator WaitForAnimationFinish(float animationTime)
		{
			yield return new WaitForSeconds(animationTime);
			
			Logger.WriteDebug("MatchSyncController.WaitForAnimationFinish", "Waiting For Animation Finish ended. Can finish synchronization.");
			
			canFinishSync = true;
			CheckAndFinishSync(matchFsm.State);
		}

		private IEnumerator FinishRevert()
		{
			yield return new WaitForSeconds(2f);

			// Skipped when OnResumeFinished cleared the handle during the 2 s wait.
			if (revertingFinishCoroutine != null)
			{
				canFinishSync = true;
				CheckAndFinishSync(matchFsm.State);
			}

			revertingFinishCoroutine = null;
		}

		private IEnumerator SafetySyncArriveCheck()
		{
			yield return new WaitForSeconds(Pool.Defs.Settings.SafetySyncTimeout);

			Logger.WriteDebug("MatchSyncController.SafetySyncArriveCheck", "Triggering RestartAppRequestCtrlEvent");

			// The restart is requested only if ResetSyncTimout has not cleared the handle in the
			// meantime.
			if (safetySyncArriveCoroutine != null)
			{
				Pool.Controller.EventRouter.DispatchEvent(new RestartAppRequestCtrlEvent());
			}

			safetySyncArriveCoroutine = null;
		}

		private void ResetSyncTimout()
		{
			Logger.WriteDebug("MatchSyncController.ResetSyncTimout", "Reseting synchronization timeout.");

			if (safetySyncArriveCoroutine == null) return;

			SingletonMono<CoroutineManager>.Instance.KillCoroutine(safetySyncArriveCoroutine);
			safetySyncArriveCoroutine = null;
		}
	}
}
