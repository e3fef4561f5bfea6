/*
 * Runs the screen shown after a pool match ends, using its own AfterMatchFsm to track sub-states
 * such as Result, Waiting, WaitingForMatch, BuyingInProgress, HandshakeDone and MatchStarted.
 * Server event processors built in InitProcessors share that inner FSM and move it on when
 * rematch, cue recharge or purchase replies arrive. View listeners handle the back, wheel of
 * fortune, rematch and cue recharge buttons. Rematch and recharge first check whether the owner
 * can pay; if not, a quick coin package is offered and temporary listeners wait for buy or refuse.
 * Each reported state change updates the screen and runs queued events; HandshakeDone charges the
 * stake and then starts a new match.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortuneState;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.AfterMatch;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match.Connect;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.View.Screen;
using UnityEngine;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Matches;

namespace Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState
{
    /// <summary>
    /// Screen controller for the after-match step, built on DeferringStateCtrl with an
    /// AfterMatchScreen view.
    /// </summary>
    class AfterMatchStateCtrl : DeferringStateCtrl<AfterMatchScreen>
    {
        /// <summary>
        /// Wait passed to DelayedActions.WaitFor between reaching HandshakeDone and switching to
        /// MatchStateCtrl, so the stake transfer animation can run first.
        /// </summary>
        float MATCH_START_DELAY = 2;
        private AfterMatchFsm afterMatchFsm;

        /// <summary>
        /// When false, the resume and connection-status processors that share syncController are
        /// left out.
        /// </summary>
        private bool allowCommunication;

        /// <summary>
        /// Set once a Refused rematch status is seen and never cleared here; after that, leaving
        /// the screen skips SendDisconnect and a rematch skips SendRematchRequest.
        /// </summary>
        private bool roomClosed;

        protected SyncController syncController;


        public AfterMatchStateCtrl(bool allowCommunication = true)
        {
            this.allowCommunication = allowCommunication;
            syncController = new SyncController(screen);
        }

        public override void Init()
        {
            // InitProcessors passes afterMatchFsm to several processors, so it is created and
            // subscribed before base.Init; the screen starts in Result.
            afterMatchFsm = new AfterMatchFsm(AfterMatchState.Result);
            afterMatchFsm.OnStateChange += HandleStateChange;
            base.Init();
        }

        protected override void InitProcessors()
        {
            base.InitProcessors();

            eventProcessors.Add(new ReMatchStartEventProcessor(afterMatchFsm));
            eventProcessors.Add(new RematchHandshakeDoneEventProcessor(afterMatchFsm));
            eventProcessors.Add(new AfterMatchServerControlEventProcessor(afterMatchFsm));
            eventProcessors.Add(new DisconnectAfterMatchEventProcessor());
            eventProcessors.Add(new AfterRestartAppRequestEventProcessor());
            eventProcessors.Add(new RematchEventProcessor());
            // The currency processor is given only these four reasons: Win, Bet, Buying and
            // Recharge.
            eventProcessors.Add(new CurrencyChangedEventProcessor(new HashSet<PoolResourceController.Reason>{PoolResourceController.Reason.Win, PoolResourceController.Reason.Bet, PoolResourceController.Reason.Buying, PoolResourceController.Reason.Recharge}));
            eventProcessors.Add(new AfterMatchDailyChallengeUpdateEventProcessor());
            eventProcessors.Add(new StarsChangeEventProcessor());
            eventProcessors.Add(new AfterMatchCueRechargedEventProcessor(afterMatchFsm));
            eventProcessors.Add(new AfterMatchCueRechargingFailedEventProcessor(afterMatchFsm));
            var bought = new CurrencyPackageBoughtEventProcessor();
            var refused = new CurrencyPackageBuyingFailedEventProcessor();
            // A purchase that succeeds and one that fails both return to Waiting, leaving the
            // BuyingInProgress state set in HandleBuyPackageButtonPressed.
            bought.OnCurrencyPackageBought = (origin) => afterMatchFsm.ChangeState(AfterMatchState.Waiting);
            refused.OnCurrencyPackageBuyingFailed = (origin) => afterMatchFsm.ChangeState(AfterMatchState.Waiting);
            eventProcessors.Add(bought);
            eventProcessors.Add(refused);

            if (allowCommunication)
            {
                eventProcessors.Add(new ResumeStartedEventProcessor(syncController));
                eventProcessors.Add(new ResumeFinishedEventProcessor(syncController));
                eventProcessors.Add(new ConnectionStatusChangedEventProcessor(syncController));
            }
        }
        
        protected override void RegisterViewEventHandlers()
        {
            base.RegisterViewEventHandlers();

            // Each listener added here is removed again in UnregisterViewEventHandlers; keep both
            // lists matched when adding handlers.
            Pool.Observer.AddListener<BackButtonPressedEvent>(HandleBackButtonPressed);
            Pool.Observer.AddListener<ReMatchButtonPressedEvent>(HandleRematchButtonPressed);
            Pool.Observer.AddListener<WheelOfFortuneOpenedEvent>(HandleMinigamesButtonPressed);
            Pool.Observer.AddListener<RematchStatusChangedEvent>(HandleRematchRequestStatusChanged);
            Pool.Observer.AddListener<CueRechargeButtonPressedEvent>(HandleRepairButtonPressed);
            Pool.Observer.AddListener<AfterMatchResultAnimationFinishedEvent>(HandleAfterMatchMoneyAnimationFinished);
            Pool.Observer.AddListener<AfterMatchCueRepairedEvent>(HandleAfterMatchCueRepaired);
        }

        protected override void UnregisterViewEventHandlers()
        {
            base.UnregisterViewEventHandlers();

            Pool.Observer.RemoveListener<BackButtonPressedEvent>(HandleBackButtonPressed);
            Pool.Observer.RemoveListener<ReMatchButtonPressedEvent>(HandleRematchButtonPressed);
            Pool.Observer.RemoveListener<WheelOfFortuneOpenedEvent>(HandleMinigamesButtonPressed);
            Pool.Observer.RemoveListener<RematchStatusChangedEvent>(HandleRematchRequestStatusChanged);
            Pool.Observer.RemoveListener<CueRechargeButtonPressedEvent>(HandleRepairButtonPressed);
            Pool.Observer.RemoveListener<AfterMatchResultAnimationFinishedEvent>(HandleAfterMatchMoneyAnimationFinished);
            Pool.Observer.RemoveListener<AfterMatchCueRepairedEvent>(HandleAfterMatchCueRepaired);
        }

        public override void TransitionIn()
        {
            // The finish handler is attached before In() is called, and the screen is then synced
            // to the inner FSM's current state.
            screen.TransitionInFinished += TransitionInFinished;
            screen.In();
            screen.SetState(afterMatchFsm.State);
        }

        public override void TransitionOut()
        {
            // Mirrors TransitionIn: TransitionOutFinished is attached before Out() is called.
            screen.TransitionOutFinished += TransitionOutFinished;
            screen.Out();
        }


        private void HandleAfterMatchCueRepaired(AfterMatchCueRepairedEvent e)
        {
            afterMatchFsm.ChangeState(AfterMatchState.Waiting);
        }

        /// <summary>
        /// The end of the result animation moves Result to Waiting, where the player's buttons take
        /// over.
        /// </summary>
        private void HandleAfterMatchMoneyAnimationFinished(AfterMatchResultAnimationFinishedEvent e)
        {
            afterMatchFsm.ChangeState(AfterMatchState.Waiting);
        }

        void HandleRematchRequestStatusChanged(RematchStatusChangedEvent e)
        {
            // Only refusals are tracked. This includes the delayed refusal that
            // HandleRematchButtonPressed fires itself when a player is no longer connected.
            if (e.status == RematchStatusChangedEvent.RematchStatus.Refused)
            {
                roomClosed = true;
            }
        }


        private void HandleBackButtonPressed(BackButtonPressedEvent e)
        {
            // Once a rematch is agreed or started, the switch to MatchStateCtrl is already
            // pending, so back presses are ignored.
            if (afterMatchFsm.State == AfterMatchState.MatchStarted || afterMatchFsm.State == AfterMatchState.HandshakeDone)
            {
                return;
            }
            if (!roomClosed)
            {
                Pool.Service.Platform.Context.RoomManager.SendDisconnect();
            }
            
            fsm.SwitchState(new ClubStateCtrl());
        }


        private void HandleMinigamesButtonPressed(WheelOfFortuneOpenedEvent e)
        {
            // Same guard and disconnect order as the back button, but this path leads to the wheel
            // of fortune instead of the club.
            if (afterMatchFsm.State == AfterMatchState.MatchStarted || afterMatchFsm.State == AfterMatchState.HandshakeDone)
            {
                return;
            }
            if (!roomClosed)
            {
                Pool.Service.Platform.Context.RoomManager.SendDisconnect();
            }
            fsm.SwitchState(new WheelOfFortuneStateCtrl());
        }

        private void HandleRematchButtonPressed(ReMatchButtonPressedEvent e)
        {
            if (!CheckRematchAllowed())
            {
                // When either player is not Connecting or Connected, no request is sent. The
                // screen shows waiting and, after a random 1.5 to 4 second wait, a Refused status
                // is raised, which also marks the room as closed.
                afterMatchFsm.ChangeState(AfterMatchState.WaitingForMatch);
                DelayedActions.WaitFor(UnityEngine.Random.Range(1.5f, 4), ()=>Pool.Observer.FireEvent(new RematchStatusChangedEvent(RematchStatusChangedEvent.RematchStatus.Refused)));
                return;
            }

            var stage = Pool.Model.Match.GetStage();
            // A null result from CanSpendCurrency means the owner can pay the stage's entry fee
            // with reason Bet.
            var exception = Pool.Controller.Resources.CanSpendCurrency(stage.EntryFee.Currency, stage.EntryFee.Amount, PoolResourceController.Reason.Bet);
			var possible = exception == null;
            if (possible)
            {
                // If the opponent already refused, no request is sent, but the state still moves
                // to WaitingForMatch.
                if (!roomClosed)
                {
                    Pool.Service.Platform.Context.RoomManager.SendRematchRequest();
                }
                afterMatchFsm.ChangeState(AfterMatchState.WaitingForMatch);
            }
            else if(!Pool.Defs.CoinsPackages.IsEmpty())
            {
                // The offer carries the missing amount for the entry fee. The two listeners added
                // next stay active only until one of the quick-package handlers removes both.
                Pool.Observer.FireEvent(new OfferQuickPackageEvent(Pool.Model.Owner.CalculateMissingMoney(stage.EntryFee)));
                Pool.Observer.AddListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
                Pool.Observer.AddListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackage);
            }
            else
            {
                // With no coin packages defined there is nothing to offer, so this acts as an
                // immediate refusal and returns to Waiting.
                HandleRefuseQuickPackage(null);
            }
        }

        private void HandleRepairButtonPressed(CueRechargeButtonPressedEvent e)
        {
            var defCur = Pool.Defs.Cues.GetItemById(e.Cue.ID);
            var prodPrice = defCur.GetPrice("recharge");
            // A cue with no "recharge" price in its definition cannot be recharged, so the press
            // is ignored.
            if(prodPrice == null)
            {
                return;
            }
            // The amount comes from the cue instance and the currency from its definition. For
            // example, a recharge price of 50 with the definition's currency is checked as 50 of
            // that currency.
            var price = e.Cue.GetRechargePrice();
            var exception = Pool.Controller.Resources.CanSpendCurrency(prodPrice.Value.Currency, price, PoolResourceController.Reason.Buying);
            if (exception != null)
            {
                if (!Pool.Defs.CoinsPackages.IsEmpty())
                {
                    Pool.Observer.FireEvent(new OfferQuickPackageEvent(Pool.Model.Owner.CalculateMissingMoney(new Money(price, prodPrice.Value.Currency))));
                    Pool.Observer.AddListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
                    Pool.Observer.AddListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackage);
                }
                else
                {
                    HandleRefuseQuickPackage(null);
                }
               
            }
            else
            {
                // The transaction start is announced before the request is sent. The outcome
                // returns through the AfterMatchCueRecharged and AfterMatchCueRechargingFailed
                // processors, which share the FSM.
                Pool.Observer.FireEvent(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Started));
                Pool.Service.Platform.GameMsgProvider.RechargeCue(e.Cue.UserProductID);
            }
        }

        private void HandleRefuseQuickPackage(RefuseQuickPackageButtonPressedEvent e)
        {
            // Both temporary listeners are removed so that later offers do not stack duplicate
            // handlers.
            Pool.Observer.RemoveListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
            Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackage);
            afterMatchFsm.ChangeState(AfterMatchState.Waiting);
        }

        private void HandleBuyPackageButtonPressed(BuyQuickPackageButtonPressedEvent e)
        {
            Pool.Observer.RemoveListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
            Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackage);
            // The FSM stays in BuyingInProgress until the bought or refused package processor sets
            // it back to Waiting.
            afterMatchFsm.ChangeState(AfterMatchState.BuyingInProgress);

            Pool.Observer.FireEvent(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Started));
            Pool.Service.Platform.GameMsgProvider.BuyCurrencyPackage(e.Product);
        }

        private void HandleStateChange(AfterMatchState oldState, AfterMatchState newState)
        {
            // The screen is updated before queued events run, so events handled after this change
            // see the new state.
            screen.SetState(newState);

            ProcessQueuedEvents();

            if (newState == AfterMatchState.HandshakeDone)
            {
                var stake = Pool.Model.Match.GetStage().EntryFee;
                // The stake is animated as a negative transfer toward the rematch bet target over
                // 1.4; an entry fee of 100 becomes -100 of the same currency.
                Pool.Observer.FireEvent(new TransferMoneyEvent(new Money(-stake.Amount, stake.Currency), screen.RematchBetTarget, 1.4f));
                DelayedActions.WaitFor(MATCH_START_DELAY, () => fsm.SwitchState(new MatchStateCtrl()));
            }
        }

        private bool CheckRematchAllowed()
        {
            // A rematch is allowed only if both owner and opponent are Connecting or Connected;
            // any other status of either player blocks it.
            if (Pool.Model.Match.GetOwner().Status != MatchPlayerStatus.Connecting && Pool.Model.Match.GetOwner().Status != MatchPlayerStatus.Connected)
            {
                return false;
            }
            if (Pool.Model.Match.GetOpponent().Status != MatchPlayerStatus.Connecting && Pool.Model.Match.GetOpponent().Status != MatchPlayerStatus.Connected)
            {
                return false;
            }
            return true;
        }

    }
}
