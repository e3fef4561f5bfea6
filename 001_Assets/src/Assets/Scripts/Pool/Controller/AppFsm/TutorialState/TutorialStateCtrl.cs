/*
 * Runs the interactive tutorial as a local two-player match between the owner and a player with
 * UserID 0. Progress is held in a TutorialFsm, and its OnStateChange updates the screen and
 * switches owner input between Owner and None. At Epilog the app FSM is handed to
 * TutorialEndStateCtrl after a 2 second delay. Shots and cue-ball placements from the view become
 * controller events sent through the EventRouter. Pool.Model.IsShotAnimPlaying is set when a shot
 * plays and cleared when playback ends, and the pass and fail processors read it through
 * IsPhxPlaybackInProgress. Analytics actions carry the milliseconds elapsed since the constructor
 * ran.
 */
using Assets.Scripts.Common.Controller;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;
using Assets.Scripts.Pool.Controller.ServerEventPreProcessor;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Tutorial;
using Assets.Scripts.Pool.Service;
using Assets.Scripts.Pool.View.Screen;
using Assets.Scripts.Utils;
using Drarorel.Framework;
using Drarorel.Multiplayer.Events;
using Drarorel.Multiplayer.Maths;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.AppFsm.TutorialState
{
	public class TutorialStateCtrl : DeferringStateCtrl<TutorialScreen>
	{
		/// <summary>
		/// Current tutorial step. Its OnStateChange event is the only route by which later steps
		/// reach the screen and input mode.
		/// </summary>
		protected TutorialFsm tutorialFsm;
		/// <summary>
		/// Last input mode announced to listeners. It starts at None, so the first assignment of
		/// Owner fires an event.
		/// </summary>
		private MatchInput activeInput = MatchInput.None;

		public TutorialStateCtrl ()
		{
			tutorialFsm = new TutorialFsm(TutorialState.ExplainingShot);
			tutorialFsm.OnStateChange += HandleStateChange;
			eventPreprocessors = new List<AbstractControllerEventPreprocessor> ();

			InitializeTutorialMatch ();
            // LogTutorialAction measures elapsed time from this stamp, taken when the controller
            // is constructed, not when it is shown.
            Pool.Model.MatchAnaliticsData.TutorialStartTime = DateTime.Now;
        }

		/// <summary>
		/// Write-only. HandleInputChanged runs only when the value differs, so setting None and
		/// then Owner fires once, and a second Owner fires nothing.
		/// </summary>
		private MatchInput ActiveInput
		{
			set
			{
				MatchInput oldInput = activeInput;
				activeInput = value;

				if (oldInput != activeInput)
				{
					HandleInputChanged(oldInput, activeInput);
				}
			}
		}

		protected override void RegisterViewEventHandlers ()
		{
			base.RegisterViewEventHandlers ();
			Pool.Observer.AddListener<PlayShotEvent> (HandlePlayShot);
			Pool.Observer.AddListener<PlayerShotEvent> (HandlePlayerShot);
			// A natural end of ball movement and an explicit stop both end playback through the
			// same handler.
			Pool.Observer.AddListener<BallsStoppedMovingEvent> (HandlePlaybackFinished);
			Pool.Observer.AddListener<StopPlaybackEvent> (HandlePlaybackFinished);
			Pool.Observer.AddListener<CueBallPlacingEvent> (HandlePlayerMovedBall);

			Pool.Observer.AddListener<SkipTutorialButtonPressedEvent> (HandleSkipStep);
			Pool.Observer.AddListener<TryAgainTutorialButtonPressedEvent> (HandleTryAgainStep);
		}

		protected override void UnregisterViewEventHandlers ()
		{
			base.UnregisterViewEventHandlers ();
			Pool.Observer.RemoveListener<PlayShotEvent> (HandlePlayShot);
			Pool.Observer.RemoveListener<PlayerShotEvent> (HandlePlayerShot);
			Pool.Observer.RemoveListener<BallsStoppedMovingEvent> (HandlePlaybackFinished);
			Pool.Observer.RemoveListener<StopPlaybackEvent> (HandlePlaybackFinished);
			Pool.Observer.RemoveListener<CueBallPlacingEvent> (HandlePlayerMovedBall);

			Pool.Observer.RemoveListener<SkipTutorialButtonPressedEvent> (HandleSkipStep);
			Pool.Observer.RemoveListener<TryAgainTutorialButtonPressedEvent> (HandleTryAgainStep);
		}

		protected override void InitProcessors ()
		{
			base.InitProcessors ();
			// The shot request processor calls this callback to log tutorial-ok.
			eventProcessors.Add (new TutorialShotRequestEventProcessor (tutorialFsm, () => {
				LogTutorialAction("tutorial-ok");
            }));

			// The pass and fail processors get a check that reports whether a shot animation is
			// playing.
			eventProcessors.Add (new PassedTutorialStepEventProcessor (tutorialFsm, (AbstractControllerEvent @event) => {
				return IsPhxPlaybackInProgress ();
			}));
			eventProcessors.Add (new FailedTutorialStepEventProcessor (tutorialFsm, (AbstractControllerEvent @event) => {
				return IsPhxPlaybackInProgress ();
			}));
			eventProcessors.Add (new ResetTutorialStepEventProcessor ());

			eventProcessors.Add (new BaseMoveBallRequestEventProcessor ());
		}

		public override void TransitionIn ()
		{
			screen.In();
			TransitionInFinished ();
            // HandleStateChange runs only when tutorialFsm changes, so the current step and owner
            // input are applied here directly.
            screen.SetViewState(tutorialFsm.State);
            ActiveInput = MatchInput.Owner;

            LogTutorialAction("tutorial-start");
        }

		public override void TransitionOut ()
		{
            screen.Out();
			TransitionOutFinished ();
        }

		private void HandlePlayShot(PlayShotEvent e)
		{
			Pool.Model.IsShotAnimPlaying = true;
		}

		private void HandlePlayerShot(PlayerShotEvent e)
		{
			// The shot is not simulated here. It is forwarded as a SendShotRequestCtrlEvent for
			// the registered processors.
			Pool.Controller.EventRouter.DispatchEvent(new SendShotRequestCtrlEvent(e.ShotStartData));
		}

		private void HandlePlayerMovedBall(CueBallPlacingEvent e)
		{
			// Placement updates before Finished are ignored, so only the final position is sent.
			if (e.Status == Events.Match.CueBallPlacingStatus.Finished)
			{
				// World x and z are scaled by WorldScale and truncated to integers. For example,
				// 1.2345 with a scale of 1000 gives 1234.5, which becomes 1234.
				Vector2i position = new Vector2i((int)(e.Position.x * Pool.Model.Physics.WorldScale()), (int)(e.Position.z * Pool.Model.Physics.WorldScale()));
				Pool.Controller.EventRouter.DispatchEvent(new MoveBallRequestCtrlEvent(position, false));
			}
		}

		protected virtual void HandleStateChange (Assets.Scripts.Pool.Controller.AppFsm.TutorialState.TutorialState oldState, Assets.Scripts.Pool.Controller.AppFsm.TutorialState.TutorialState newState)
		{
			screen.SetViewState (newState);
			// Only the two explaining steps let the owner shoot. Every other step sets input to
			// None.
			if (newState == Assets.Scripts.Pool.Controller.AppFsm.TutorialState.TutorialState.ExplainingShot || newState == Assets.Scripts.Pool.Controller.AppFsm.TutorialState.TutorialState.ExplainingShot2)
			{
				ActiveInput = MatchInput.Owner;
			}
			else
			{
				ActiveInput = MatchInput.None;
			}

			if (newState == Assets.Scripts.Pool.Controller.AppFsm.TutorialState.TutorialState.Epilog)
			{
				// After 2 seconds this controller is replaced by a new TutorialEndStateCtrl.
				DelayedActions.WaitFor(2f, () =>
					{
						fsm.SwitchState(new Assets.Scripts.Pool.Controller.AppFsm.TutorialEndState.TutorialEndStateCtrl());
					});
			}
		}

		private void HandleInputChanged(MatchInput oldInput, MatchInput newInput)
		{
			Pool.Observer.FireEvent(new MatchInputChangedEvent(newInput));
		}

		private void HandlePlaybackFinished(AbstractEvent e)
		{
            Pool.Model.IsShotAnimPlaying = false;
            // The flag is cleared before ProcessQueuedEvents, so the pass and fail checks made for
            // queued events see no playback in progress.
            ProcessQueuedEvents();
        }

		private void HandleSkipStep(SkipTutorialButtonPressedEvent e)
		{
            LogTutorialAction("tutorial-skip");
            // A skip is reported as a passed step, so it reaches the same processor as a
            // successful shot.
            Pool.Controller.EventRouter.DispatchEvent (new PassedTutorialStepCtrlEvent ());
		}

		private void HandleTryAgainStep(TryAgainTutorialButtonPressedEvent e)
		{
            LogTutorialAction("tutorial-retry");
            // Retry acts only on the two skip steps, dispatching a reset for that step and
            // returning to its explanation. Because the first branch changes the state, at most
            // one branch runs. In any other step, only the log happens.
            if (tutorialFsm.State == TutorialState.ShotSkip)
			{
				Pool.Controller.EventRouter.DispatchEvent (new ResetTutorialStepCtrlEvent (ResetTutorialStepCtrlEvent.TutorialStep.Shot));
				tutorialFsm.ChangeState(TutorialState.ExplainingShot);
			}

			if (tutorialFsm.State == TutorialState.Shot2Skip)
			{
				Pool.Controller.EventRouter.DispatchEvent (new ResetTutorialStepCtrlEvent (ResetTutorialStepCtrlEvent.TutorialStep.Shot2));
				tutorialFsm.ChangeState(TutorialState.ExplainingShot2);
			}
		}

        private void LogTutorialAction(string action)
        {
            // The start action is logged with no step and zero elapsed time.
            if (action == "tutorial-start")
            {
                PoolAnalytics.LogGameAction(action, "tutorial", "start", string.Empty, 0, 0, null, null, null);
                return;
            }
            // Milliseconds since the constructor ran. For example, 90 seconds gives 90000.
            long elapsedTime = (long)(DateTime.Now - Pool.Model.MatchAnaliticsData.TutorialStartTime).TotalMilliseconds;
            // The step label comes from the current state. In any other state, such as an
            // explaining step, the action is not logged at all.
            if (tutorialFsm.State == TutorialState.ShotPlayback
                || tutorialFsm.State == TutorialState.ShotSkip)
            {
                PoolAnalytics.LogGameAction(action, "tutorial", "step-1", string.Empty, elapsedTime, 0, null, null, null);
            }
            if (tutorialFsm.State == TutorialState.Shot2Playback
                || tutorialFsm.State == TutorialState.Shot2Skip)
            {
                PoolAnalytics.LogGameAction(action, "tutorial", "step-2", string.Empty, elapsedTime, 0, null, null, null);
            }
        }

        private bool IsPhxPlaybackInProgress()
        {
            return Pool.Model.IsShotAnimPlaying;
        }

		private void InitializeTutorialMatch()
		{
			// Both players use the owner's active cue and the first stage in the definitions list.
			Pool.Model.Match = new Drarorel.Multiplayer.Matches.Match(new Drarorel.Multiplayer.Game.GameType(), string.Empty);
			Drarorel.Multiplayer.Matches.MatchPlayer player = new Drarorel.Multiplayer.Matches.MatchPlayer();
			player.UserID = Pool.Model.Owner.UserID;
			player.Cue = Pool.Model.Owner.ActiveCue;
			player.StageID = Pool.Defs.Stages.GetAllItems()[0].ID;

			Drarorel.Multiplayer.Matches.MatchPlayer bot = new Drarorel.Multiplayer.Matches.MatchPlayer();
			bot.UserID = 0;
			bot.Cue = Pool.Model.Owner.ActiveCue;
			bot.StageID = Pool.Defs.Stages.GetAllItems()[0].ID;

			Pool.Model.Match.Players = new Drarorel.Collections.Collection<Drarorel.Multiplayer.Matches.MatchPlayer>()
			{
				player,
				bot
			};
			Pool.Model.Match.ShotCount = 1;

			// Every ball is passed to Pocket with 0 and the owner's UserID before physics is
			// initialised from the balls, so physics starts from that ball state.
			for (int i = 0; i < Pool.Model.Match.Balls.Length; i++)
			{
				Pool.Model.Match.Balls[i].Pocket(0, player.UserID);
			}

			Pool.Model.Physics.Init(Pool.Model.Match.Balls);
            // The Shot step's setup is requested as soon as the match exists, during construction.
            Pool.Controller.EventRouter.DispatchEvent(new ResetTutorialStepCtrlEvent(ResetTutorialStepCtrlEvent.TutorialStep.Shot));
        }
	}
}
