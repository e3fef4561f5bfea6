/*
 * Runs the match screen's controller: it wires server-event processors, view-event listeners, a
 * match state machine and a sync controller around shared notification and action queues. Server
 * events drive MatchFsm state changes, and view events such as shots, aim, ball placing, chat and
 * give-up are routed out as requests. On each state change, playback end or sync end, the
 * controller recomputes who may act and, once no shot animation or sync is running, drains the
 * queued shot outcome. A response-timeout coroutine fires ResponceTimeoutExpiredEvent if no turn
 * start or match end follows a shot within the reserve time. Init registers the per-frame turn
 * timer, TransitionIn starts the timeout and the intro, and TransitionOut tears everything down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Assets.Scripts.Utils;
using Drarorel.Diagnostics;
using Drarorel.ClientSDK.Core;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.Match;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Controller.ServerEventPreProcessor;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;

namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
    /// <summary>
    /// Provides control over match state.
    /// </summary>
    public abstract class BaseMatchStateCtrl<TMatchScreen> : DeferringStateCtrl<TMatchScreen> where TMatchScreen : MatchScreen, new()
    {   
        #region FIELDS

        //Match input state - init by default.

        private MatchInput activeInput = MatchInput.None;

		//Match state machine.

        protected MatchFsm matchFsm;

		//Synchronizing controller.

        protected MatchSyncController matchSyncController;

        //Coroutine waiting for the response timeout.

        private Coroutine responceExpireCoroutine;

        /// <summary>
        /// Appended to custom chat messages cut to the length limit; its three characters are why
        /// the truncation removes from limit minus 3.
        /// </summary>
        private const string  CUSTOM_MESSAGE_DOTS     = "...";
        /// <summary>
        /// Seconds to wait for the next turn start or match end before ResponceTimeoutExpiredEvent
        /// is fired.
        /// </summary>
        private const int  RESPONCE_TIMEOUT_RESERVE   = 3;
                          
        /// <summary>
        /// Filled by server-event processors such as the shot-result and match-end ones, and
        /// drained in order by ShowShotOutcome once playback and sync are both done.
        /// </summary>
        private Queue<PoolNotificationData> notificationQueue;
        /// <summary>
        /// Deferred actions from the shot-result processor, run after the queued notifications in
        /// ShowShotOutcome; HandleSyncFinished discards any still pending.
        /// </summary>
        private Queue<Action> actionQueue;

        #endregion

        /// <summary>
        /// Builds the state machine and sync controller that all match processors share and
        /// subscribes to their events, so state changes and sync start or end feed back into input
        /// and turn-end handling.
        /// </summary>
        public BaseMatchStateCtrl()
		{
            actionQueue = new Queue<Action>();
            notificationQueue = new Queue<PoolNotificationData>();
            matchFsm = new MatchFsm();
			matchFsm.OnStateChange += HandleMatchStateChange;

			matchSyncController = new MatchSyncController(screen, matchFsm, Pool.Model.TurnModel);
			matchSyncController.OnSyncFinished += HandleSyncFinished;
            matchSyncController.OnSyncStarted += HandleSyncStarted;
            
            eventPreprocessors = new List<AbstractControllerEventPreprocessor>();
		}

        /// <summary>
        /// Sets match input state. When changed - handles the input change.
        /// </summary>
        private MatchInput ActiveInput
        {

            // Fires HandleInputChanged only when the value really changes; setting None while
            // already None raises no event, log or analytics entry.
            set
            {
                MatchInput tmpInput = activeInput;
                activeInput = value;
                if (tmpInput != activeInput)
                {
                    HandleInputChanged(tmpInput, activeInput);
                }
            }
        }

		#region OVERRIDES

		/// <summary>
		/// The same matchFsm, matchSyncController and queues go to every processor that needs them,
		/// so a server event can change match state or queue an outcome that this controller shows
		/// later.
		/// </summary>
		protected override void InitProcessors()
		{
     		base.InitProcessors();
            eventProcessors.Add(new ResumeStartedEventProcessor(matchSyncController));
            eventProcessors.Add(new ResumeFinishedEventProcessor(matchSyncController));
            eventProcessors.Add(new MatchConnectionStatusChangedEventProcessor(matchFsm, matchSyncController));
            eventProcessors.Add(new MatchRestartAppRequestEventProcessor(matchFsm));
            eventProcessors.Add(new MatchDailyChallengeUpdateEventProcessor(matchFsm, notificationQueue));
			eventProcessors.Add(new AimEventProcessor(matchFsm, matchSyncController));
			eventProcessors.Add(new ChatMessageReceivedEventProcessor());
			eventProcessors.Add(new MatchEndEventProcessor(matchFsm, matchSyncController,notificationQueue));
			eventProcessors.Add(new UserDisconnectedEventProcessor(matchFsm));
			eventProcessors.Add(new MoveBallEventProcessor());
			eventProcessors.Add(new MoveBallRequestEventProcessor());
			eventProcessors.Add(new ReturnBallEventProcessor());
			eventProcessors.Add(new ShotStartEventProcessor(matchFsm, matchSyncController));
			eventProcessors.Add(new ShotResultEventProcessor(matchFsm, notificationQueue, actionQueue, matchSyncController));
			eventProcessors.Add(new SyncEventProcessor(matchSyncController));
			eventProcessors.Add(new TurnStartEventProcessor(matchFsm, matchSyncController));
			eventProcessors.Add(new TurnStartConfirmEventProcessor(matchFsm, matchSyncController));
			eventProcessors.Add(new MatchInviteEventProcessor(matchFsm, matchSyncController,Pool.Controller.Friends));
			eventProcessors.Add(new MatchCanceledInviteEventProcessor(Pool.Controller.Friends));
			eventProcessors.Add(new PlaceBallRequestEventProcessor(matchFsm, matchSyncController));
			eventProcessors.Add(new TurnStartConfirmRequestEventProcessor(matchFsm, matchSyncController));
            eventProcessors.Add(new SendShotRequestEventProcessor(matchFsm, matchSyncController));
            eventProcessors.Add(new SendChatMessageRequestEventProcessor());
            eventProcessors.Add(new NewTurnStartedEventProcessor());
            eventProcessors.Add(new UserProductChangedEventProcessor());
        }

        protected override void InitPreprocessors()
        {
            eventPreprocessors.Add(new FriendInviteEventPreprocessor());
            eventPreprocessors.Add(new TurnStartConfirmRequestEventPreprocessor());
            eventPreprocessors.Add(new CleanMatchRequestsPreprocessor());
            eventPreprocessors.Add(new ConnectionLostEventPreprocessor());
        }

        /// <summary>
        /// Marks the owner as in a match and starts UpdateTime on every frame; TransitionOut
        /// removes that frame action again.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Pool.Model.Owner.SetState(Drarorel.Multiplayer.Users.UserStatus.InMatch, null, null);

            Pool.Controller.FrameUpdateController.EveryFrame(UpdateTime);
        }

	     /// <summary>
	     /// Each listener added here has a matching RemoveListener in UnregisterViewEventHandlers;
	     /// both playback events share HandlePlaybackFinished.
	     /// </summary>
	     protected override  void RegisterViewEventHandlers()
		{
	     	base.RegisterViewEventHandlers();
			Pool.Observer.AddListener<PlayShotEvent>(HandlePlayShot);
			Pool.Observer.AddListener<PlayerShotEvent>(HandlePlayerShot);
			Pool.Observer.AddListener<PlayerChangedAimEvent>(HandlePlayerChangedAim);
			Pool.Observer.AddListener<BallsStoppedMovingEvent>(HandlePlaybackFinished);
			Pool.Observer.AddListener<StopPlaybackEvent>(HandlePlaybackFinished);
			Pool.Observer.AddListener<CueBallPlacingEvent>(HandlePlayerMovedBall);
			Pool.Observer.AddListener<GiveUpButtonPressedEvent>(HandleGiveUpPressed);
			Pool.Observer.AddListener<GiveUpButtonOkPressedEvent>(HandleGiveUpOkPressed);
			Pool.Observer.AddListener<GiveUpButtonCancelPressedEvent>(HandleGiveUpBackPressed);
			Pool.Observer.AddListener<QuickChatMessagePressedEvent>(HandleQuickChatMessagePressed);
			Pool.Observer.AddListener<TimeOutEvent>(HandleTimeOut);
			Pool.Observer.AddListener<CustomChatMessagePressedEvent>(HandleCustomChatMessagePressed);
		}

        protected override void UnregisterViewEventHandlers()
		{
             base.UnregisterViewEventHandlers();
			Pool.Observer.RemoveListener<PlayShotEvent>(HandlePlayShot);
			Pool.Observer.RemoveListener<PlayerShotEvent>(HandlePlayerShot);
			Pool.Observer.RemoveListener<PlayerChangedAimEvent>(HandlePlayerChangedAim);
			Pool.Observer.RemoveListener<BallsStoppedMovingEvent>(HandlePlaybackFinished);
			Pool.Observer.RemoveListener<StopPlaybackEvent>(HandlePlaybackFinished);
			Pool.Observer.RemoveListener<CueBallPlacingEvent>(HandlePlayerMovedBall);
			Pool.Observer.RemoveListener<GiveUpButtonPressedEvent>(HandleGiveUpPressed);
			Pool.Observer.RemoveListener<GiveUpButtonOkPressedEvent>(HandleGiveUpOkPressed);
			Pool.Observer.RemoveListener<GiveUpButtonCancelPressedEvent>(HandleGiveUpBackPressed);
			Pool.Observer.RemoveListener<QuickChatMessagePressedEvent>(HandleQuickChatMessagePressed);
			Pool.Observer.RemoveListener<TimeOutEvent>(HandleTimeOut);
			Pool.Observer.RemoveListener<CustomChatMessagePressedEvent>(HandleCustomChatMessagePressed);
		}

        /// <summary>
        /// Starts the response timeout before the intro plays, and only reports
        /// TransitionInFinished when the match screen's own transition-in event arrives. The break
        /// notification names the owner or the opponent depending on whose turn the match model
        /// reports.
        /// </summary>
        public override void TransitionIn()
        {
            StartResponceWaiting();
            Pool.Observer.AddListener<ScreenTransitionFinishedEvent>(HandleMatchTransitionInFinished);
            ((MatchScreen)this.screen).In();

            Pool.Notifications.Show(new MatchNotificationData
            {
                NotificationInfoType = Pool.Model.Match.IsOwnerTurn() ?
                               MatchNotificationData.InformationType.OwnerBreaking :
                                MatchNotificationData.InformationType.OpponentBreaking
            });
        }
		
        /// <summary>
        /// Stops the frame timer, kills any pending timeout and destroys the sync controller before
        /// reporting the transition finished, without waiting for the screen's out animation.
        /// </summary>
        public override void TransitionOut()
        {
            ((MatchScreen)this.screen).Out();

            Pool.Controller.FrameUpdateController.RemoveFrameAction(UpdateTime);

            StopResponceWaiting();
            matchSyncController.Destroy();

            TransitionOutFinished();
        }
		
        #endregion

        #region VIEW EVENT HANDLERS

        /// <summary>
        /// Ignores transition events from other screens or directions; the listener removes itself
        /// so it runs at most once per TransitionIn.
        /// </summary>
        private void HandleMatchTransitionInFinished(ScreenTransitionFinishedEvent e)
        {
            if (e.Screen == ScreenTransitionFinishedEvent.ScreenType.Match && e.Type == TransitionType.TransitionIn)
            {
                Pool.Observer.RemoveListener<ScreenTransitionFinishedEvent>(HandleMatchTransitionInFinished);
                TransitionInFinished();
            }
        }

	    private void HandlePlayShot(PlayShotEvent e)
	    {
			Pool.Model.IsShotAnimPlaying = true;
	    }

        private void HandleGiveUpPressed(GiveUpButtonPressedEvent e)
		{
           ((MatchScreen)screen).ShowGiveUpDialog();
		}

		/// <summary>
		/// StopPlaybackEvent is fired first, before the match-end check, so playback stops even
		/// when the give-up is ignored. Otherwise the FSM moves to GaveUp, which every state
		/// allows, and the room manager is told.
		/// </summary>
		private void HandleGiveUpOkPressed(GiveUpButtonOkPressedEvent e)
		{
			Pool.Observer.FireEvent(new StopPlaybackEvent());
			if (matchFsm.State == MatchState.MatchEnd) return;

			matchFsm.ChangeState(MatchState.GaveUp, MatchImpulse.GaveUp);

			Pool.Service.Platform.Context.RoomManager.SendGiveUp();
		}

		private void HandleGiveUpBackPressed(GiveUpButtonCancelPressedEvent e)
		{
		}

		private void HandleQuickChatMessagePressed(QuickChatMessagePressedEvent e)
		{
			Drarorel.Multiplayer.Content.ChatMessage msg = Pool.Model.Inv.GetMessageById(e.Id);
			if (msg != null){
				Pool.Controller.EventRouter.DispatchEvent(new SendChatMessageRequestCtrlEvent(msg));
			}
		}

		/// <summary>
		/// Trims the text and, if it exceeds the limit, cuts it so the result with the dots is
		/// exactly the limit: with a limit of 100 and a 120-character message, 97 characters stay
		/// and "..." makes 100. Messages that are empty after trimming are not sent.
		/// </summary>
		private void HandleCustomChatMessagePressed(CustomChatMessagePressedEvent e)
		{
			string msg = e.Message.Trim();
			if (msg.Length > Pool.Defs.Settings.CustomChatMaxLength){
				msg = msg.Remove(Pool.Defs.Settings.CustomChatMaxLength - 3) + CUSTOM_MESSAGE_DOTS;
			}

			if (msg.Length > 0)
			{
				Pool.Controller.EventRouter.DispatchEvent(new SendChatMessageRequestCtrlEvent(new Drarorel.Multiplayer.Content.ChatMessage(msg)));
			}
		}

		private void HandlePlayerShot(PlayerShotEvent e)
		{
			Pool.Controller.EventRouter.DispatchEvent(new SendShotRequestCtrlEvent(e.ShotStartData));
		}
		
		/// <summary>
		/// Only Moving and Finished placements are sent, with the Moving flag telling the two
		/// apart. The world position's x and z are scaled and truncated to integers: if WorldScale
		/// returned 1000, x 0.4567 would become 456.
		/// </summary>
		private void HandlePlayerMovedBall(CueBallPlacingEvent e)
		{
			if ((e.Status == CueBallPlacingStatus.Finished) || 
					(e.Status == CueBallPlacingStatus.Moving)) {
				var ballPos = new Drarorel.Multiplayer.Maths.Vector2i(
					(int)((e.Position.x) * Pool.Model.Physics.WorldScale()),
					(int)((e.Position.z) * Pool.Model.Physics.WorldScale())
					);

                
					Pool.Controller.EventRouter.DispatchEvent(new MoveBallRequestCtrlEvent(ballPos, (e.Status == CueBallPlacingStatus.Moving))); 
			}
		}

		/// <summary>
		/// Aim updates are sent to the room only when the opponent is not a bot.
		/// </summary>
		private void HandlePlayerChangedAim(PlayerChangedAimEvent e)
        {
            if (!MatchExt.IsOpponentBot(Pool.Model.Match))
            {
                Pool.Service.Platform.Context.RoomManager.SendAim(e.Data);
            }
		}
		
		#endregion

        #region SUB CONTROLLERS EVENT HANDLERS

		/// <summary>
		/// A turn start or match end is the response the timeout waits for, so it is stopped first.
		/// Deferred events are then processed, input recomputed for the new state, and the turn-end
		/// check run, in that order.
		/// </summary>
		protected virtual void HandleMatchStateChange(MatchState oldState, MatchState newState)
		{
			if (newState == MatchState.OpponentTurnStarted || 
                newState == MatchState.PlayerTurnStarted || 
                newState == MatchState.MatchEnd) {
				StopResponceWaiting();
			}

			ProcessQueuedEvents();
			UpdateInput(newState);
            CheckTurnEnded();
		}

        /// <summary>
        /// A timeout only counts during the owner's own turn; the TimeOut impulse is defined only
        /// from PlayerTurnStarted.
        /// </summary>
        private void HandleTimeOut(TimeOutEvent e)
        {
            if (matchFsm.State == MatchState.PlayerTurnStarted) {
				matchFsm.ChangeState(MatchState.PlayerTurnTimeOuted, MatchImpulse.TimeOut);
			}
        }

        /// <summary>
        /// Nobody may act while a sync runs; UpdateInput also withholds input while
        /// IsSyncInProgress is true.
        /// </summary>
        private void HandleSyncStarted()
        {
            ActiveInput = MatchInput.None;
        }

        /// <summary>
        /// Queued outcomes from before the sync are dropped, then input and turn end are recomputed
        /// from whatever state the FSM holds after the sync.
        /// </summary>
        private void HandleSyncFinished()
        {   
			notificationQueue.Clear();
           	actionQueue.Clear();
			UpdateInput(matchFsm.State);
		    CheckTurnEnded();
            ProcessQueuedEvents();
        }

        private void HandleInputChanged(MatchInput oldInput, MatchInput newInput)
        {
            Drarorel.Diagnostics.Logger.WriteDebug("BaseMatchStateCtrl.HandleInputChanged", "Input changed to:" + newInput);
            PoolAnalytics.LogGameAction("input-change", "match", Pool.Model.MatchAnaliticsData.GetMatchTypeSt2(), null, 0L, 0L, Pool.Model.Match.MatchID, newInput.ToString().ToLower(), null, (byte)(Pool.Model.Match.GetStage().ID));
            Pool.Observer.FireEvent(new MatchInputChangedEvent(newInput));
        }

		/// <summary>
		/// Handles both the balls-stopped and stop-playback events. Unless a turn has already
		/// started or the match has ended, a server response is still expected, so the timeout is
		/// restarted.
		/// </summary>
		private void HandlePlaybackFinished(AbstractEvent e)
		{
			Pool.Model.MatchAnaliticsData.PlaybackFinished = DateTime.Now;
			Pool.Model.IsShotAnimPlaying = false;

            if (matchFsm.State != MatchState.OpponentTurnStarted &&
                matchFsm.State != MatchState.PlayerTurnStarted &&
                matchFsm.State != MatchState.MatchEnd) { 
				StartResponceWaiting();
			}

			CheckTurnEnded();
			ProcessQueuedEvents();
		}

		/// <summary>
		/// At match end the outcome is shown with AfterLastNotification as the callback, which
		/// leads to the after-match state; otherwise the turn timer is stopped when nobody holds
		/// input.
		/// </summary>
		private void CheckTurnEnded()
		{
            //Turn Ended only:
            // Have no playback in progress 
            // Sync is finished 

            if (!IsPhxPlaybackInProgress() && !matchSyncController.IsSyncInProgress) {
                if(matchFsm.State == MatchState.MatchEnd){
                    ShowShotOutcome(AfterLastNotification);
                }else{
				    ShowShotOutcome();
                    if(activeInput == MatchInput.None){
                        Pool.Model.TurnModel.StopTime();
                    }
                }
			}
		}

        /// <summary>
        /// Shows every queued notification, then runs every queued action. If a callback is given,
        /// it runs at once with 1 when the match-centered notification queue is empty, otherwise it
        /// is attached to OnEmptyQueue.
        /// </summary>
        protected void ShowShotOutcome(Action<int> OnNotificationFinished = null) {
            while (notificationQueue.Count > 0) {
				Pool.Notifications.Show(notificationQueue.Dequeue());
			}

			while (actionQueue.Count > 0) {
				actionQueue.Dequeue().Invoke();
			}

            if (OnNotificationFinished != null)
            {
                if(!Pool.Notifications.IsQueueEmpty(PoolNotifications.Type.MatchCentered)){
                    Pool.Notifications.OnEmptyQueue += OnNotificationFinished;
                }else{
                    OnNotificationFinished(1);
                }
            }
        }

        /// <summary>
        /// Does nothing once this controller is destroyed or for queue types other than 1. On type
        /// 1 it unsubscribes itself, then switches to the after-match state only if no app
        /// transition is in progress.
        /// </summary>
        private void AfterLastNotification(int type) {
            if (isDestroyed) {
                return;
            }
                     
			if (type != 1){
			    return;
            }

            Pool.Notifications.OnEmptyQueue -= AfterLastNotification;


            if (fsm.CurrentTransition == TransitionType.None)
			{ 
				fsm.SwitchState(new AfterMatchState.AfterMatchStateCtrl(true));
			}
        }

        /// <summary>
        /// Owner input needs PlayerTurnStarted and no sync, opponent input needs
        /// OpponentTurnStarted and no sync; every other case yields None.
        /// </summary>
        private void UpdateInput(MatchState newState)
		{
            if (newState == MatchState.PlayerTurnStarted && !matchSyncController.IsSyncInProgress)
            {
                ActiveInput = MatchInput.Owner;
            }
            else if (newState == MatchState.OpponentTurnStarted && !matchSyncController.IsSyncInProgress)
            {
                ActiveInput = MatchInput.Opponent;
            }
            else
            {
                ActiveInput = MatchInput.None;
            }
		}

		private bool IsPhxPlaybackInProgress()
		{
			return(Pool.Model.IsShotAnimPlaying);
		}

		/// <summary>
		/// Any running timeout is killed first, so at most one countdown is ever active and each
		/// call restarts the full reserve time.
		/// </summary>
		private void StartResponceWaiting()
		{
			StopResponceWaiting();

			responceExpireCoroutine = CoroutineManager.Instance.RunCoroutine(OpponentResponceTimeoutExpired(RESPONCE_TIMEOUT_RESERVE), null);
		}

		private void StopResponceWaiting()
		{
			if (responceExpireCoroutine != null) {
				CoroutineManager.Instance.KillCoroutine(responceExpireCoroutine);
			}

			responceExpireCoroutine = null;
		}

		/// <summary>
		/// The null check means the event fires only if the wait was not stopped meanwhile, since
		/// StopResponceWaiting clears the field.
		/// </summary>
		private IEnumerator OpponentResponceTimeoutExpired(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			if (responceExpireCoroutine != null) {
				Pool.Observer.FireEvent(new ResponceTimeoutExpiredEvent());
			}
		}

		#endregion

		#region METHODS
		
        //Updates match model time. Must be called from game update() method.
        private void UpdateTime() {
             // Advances the turn model's clock by the frame's delta time; called every frame
             // through the frame update controller after Init.
             Pool.Model.TurnModel.UpdateTime(Time.deltaTime);
         }

        #endregion
    }
}
