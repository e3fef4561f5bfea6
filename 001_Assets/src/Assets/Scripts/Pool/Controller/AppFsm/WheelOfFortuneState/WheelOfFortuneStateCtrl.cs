/*
 * Drives the wheel-of-fortune screen through a view FSM that starts at Prepared and mirrors each
 * change onto the screen. Starting a spin pays the entry in stars first, then in cash, and
 * otherwise offers a quick cash package. A stop moves the view to ClaimingReward, and a finished
 * claim returns it to Prepared. Every view change is followed by ProcessQueuedEvents. Screen
 * listeners live from TransitionIn to TransitionOut, while the quick-package listeners exist only
 * between an offer and either button press. Leaving the wheel or opening the cards minigame is
 * allowed only in Prepared.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;
using Assets.Scripts.Pool.Controller.ServerEventPreProcessor;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Minigame;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.WheelOfFortune;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Events.Minigame;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Assets.Scripts.Pool.View.Screen;
using Drarorel.Framework;
using Drarorel.Multiplayer.Content;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortuneState
{
	public class WheelOfFortuneStateCtrl : DeferringStateCtrl<WheelOfFortuneScreen>
	{
		/// <summary>
		/// The wheel definition is read once in the constructor. Its EntryStars and EntryHC set the
		/// spin price.
		/// </summary>
		private Minigame minigame;
		/// <summary>
		/// View state of the wheel. Changes reach the screen only through HandleStateChange.
		/// </summary>
		private WheelOfFortune.WheelOfFortuneFsm viewStateFsm;
		/// <summary>
		/// Built on the screen and shared with the resume and connection-status processors.
		/// </summary>
		protected SyncController syncController;

        public WheelOfFortuneStateCtrl()
		{
			minigame = Pool.Defs.Minigames.GetMinigame(MinigameTypes.WheelOfFortune);
			viewStateFsm = new WheelOfFortune.WheelOfFortuneFsm(WheelOfFortune.WheelOfFortuneState.Prepared);
			viewStateFsm.OnStateChange += HandleStateChange;

			syncController = new SyncController(screen);
		}

		protected override void InitProcessors ()
		{
			base.InitProcessors ();
			eventProcessors.Add (new StarsChangeEventProcessor (null));
			eventProcessors.Add (new WofClaimRewardEventProcessor (viewStateFsm, screen));
			eventProcessors.Add (new MinigameResultEventProcessor (minigame));
			eventProcessors.Add (new MinigameFailedEventProcessor ());
			eventProcessors.Add (new ResumeStartedEventProcessor (syncController));
			eventProcessors.Add (new ResumeFinishedEventProcessor (syncController));
			eventProcessors.Add (new ConnectionStatusChangedEventProcessor (syncController));
			eventProcessors.Add (new RestartAppRequestEventProcessor ());
			eventProcessors.Add (new WofDailyChallengeUpdateEventProcessor (viewStateFsm));

			var cashBoughtProcessor = new CurrencyPackageBoughtEventProcessor();
			// Both purchase outcomes go to HandleBuyFinished, which ignores the result and the
			// origin.
			cashBoughtProcessor.OnCurrencyPackageBought += delegate(TransactionOrigin origin)
			{
				HandleBuyFinished(true, origin);
			};
			var boughtFailProcessor = new CurrencyPackageBuyingFailedEventProcessor();
			boughtFailProcessor.OnCurrencyPackageBuyingFailed += delegate(TransactionOrigin origin)
			{
				HandleBuyFinished(false, origin);
			};

			eventProcessors.Add(cashBoughtProcessor);
			eventProcessors.Add(boughtFailProcessor);
			eventProcessors.Add(new CurrencyChangedEventProcessor(new HashSet<PoolResourceController.Reason>()
			{
				PoolResourceController.Reason.Bet,
				PoolResourceController.Reason.WheelOfFortune,
				PoolResourceController.Reason.Buying,
                PoolResourceController.Reason.MinigameEntry
            }));
		}

		public override void TransitionIn ()
		{
			screen.In ();
			// The screen is set to Prepared directly, matching the FSM's initial state, because
			// HandleStateChange reports only later changes.
			screen.ChangeViewState (WheelOfFortune.WheelOfFortuneState.Prepared);
			Pool.Observer.AddListener<WheelOfFortuneLeftEvent> (HandleWoFLeft);
			Pool.Observer.AddListener<WheelOfFortuneSpinningStoppedEvent> (HandleSpinningStopped);
			Pool.Observer.AddListener<WheelOfFortuneSpinningStartedEvent> (HandleSpinningStarted);
			Pool.Observer.AddListener<WheelOfFortuneRewardClaimFinishedEvent> (HandleRewardClaimFinished);
			// The back button goes through the same Prepared-only leave handler.
			Pool.Observer.AddListener<BackButtonPressedEvent> (HandleWoFLeft);
			Pool.Observer.AddListener<Events.Cards.CardsMinigameOpenedEvent> (HandleCardsOpened);
			TransitionInFinished ();
        }

		public override void TransitionOut ()
		{
			Pool.Observer.RemoveListener<WheelOfFortuneLeftEvent> (HandleWoFLeft);
			Pool.Observer.RemoveListener<WheelOfFortuneSpinningStoppedEvent> (HandleSpinningStopped);
			Pool.Observer.RemoveListener<WheelOfFortuneSpinningStartedEvent> (HandleSpinningStarted);
			Pool.Observer.RemoveListener<WheelOfFortuneRewardClaimFinishedEvent> (HandleRewardClaimFinished);
			Pool.Observer.RemoveListener<BackButtonPressedEvent> (HandleWoFLeft);
			Pool.Observer.RemoveListener<Events.Cards.CardsMinigameOpenedEvent> (HandleCardsOpened);

            screen.Out();
			TransitionOutFinished ();
        }

		private void HandleStateChange(WheelOfFortune.WheelOfFortuneState prevState, WheelOfFortune.WheelOfFortuneState newState)
		{
			screen.ChangeViewState(newState);
		}

		private void ChangeViewState(WheelOfFortune.WheelOfFortuneState state)
		{
			// Each view change is followed by processing of the deferred events, so anything
			// queued during one state is handled once the next state is set.
			viewStateFsm.ChangeState(state, WheelOfFortune.WheelOfFortuneStateImpulse.Dummy);
            ProcessQueuedEvents();
		}

        private void HandleSpinningStopped(WheelOfFortuneSpinningStoppedEvent e)
		{
			ChangeViewState(WheelOfFortune.WheelOfFortuneState.ClaimingReward);
		}

		private void HandleSpinningStarted(WheelOfFortuneSpinningStartedEvent e)
		{
			Debug.Log("<color=aqua>Pool.Model.Owner.Cash </color>" + Pool.Model.Owner.Cash);
			// Stars take priority. With 10 stars and EntryStars of 5, the spin is paid in stars
			// even if cash would also cover it. Cash is tried only when stars fall short.
			if (Pool.Model.Owner.Stars >= minigame.EntryStars)
			{
				// Payment is announced locally before the play request goes to the server, and the
				// view then enters Rolling.
				Pool.Observer.FireEvent(new MinigamePaidEvent(MinigamePaidEvent.PaymentType.Stars, minigame.EntryStars));
				Pool.Service.Platform.GameMsgProvider.PlayMinigame(minigame.ID);
				ChangeViewState(WheelOfFortune.WheelOfFortuneState.Rolling);
			}
			else if (Pool.Model.Owner.Cash >= minigame.EntryHC)
			{
				Pool.Observer.FireEvent(new MinigamePaidEvent(MinigamePaidEvent.PaymentType.Cash, minigame.EntryHC));
				Pool.Service.Platform.GameMsgProvider.PlayMinigame(minigame.ID);
				ChangeViewState(WheelOfFortune.WheelOfFortuneState.Rolling);
			}
			else
			{
				// When neither currency suffices, a failure event fires and the view state is left
				// unchanged.
				Pool.Observer.FireEvent(new MinigameFailedEvent());
				if (!Pool.Defs.CashPackages.IsEmpty())
				{
					// The missing amount is measured against the cash entry price.
					Drarorel.Multiplayer.Money cost = new Drarorel.Multiplayer.Money(minigame.EntryHC, Drarorel.Multiplayer.CurrencyType.Cash);
					Pool.Observer.FireEvent(new Events.UI.OfferQuickPackageEvent(Pool.Model.Owner.CalculateMissingMoney(cost)));
					// These two listeners work as a pair: whichever button fires removes both.
					Pool.Observer.AddListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
					Pool.Observer.AddListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackage);
				}
			}
		}

		private void HandleRewardClaimFinished(WheelOfFortuneRewardClaimFinishedEvent e)
		{
			ChangeViewState(WheelOfFortune.WheelOfFortuneState.Prepared);
		}

		private void HandleWoFLeft(AbstractEvent e)
		{
			// Leaving is ignored while rolling, claiming or buying.
			if (viewStateFsm.State != WheelOfFortune.WheelOfFortuneState.Prepared)
			{
				return;
			}
			
			fsm.SwitchState(new ClubStateCtrl(ClubState.ClubMenuState.None));
		}

		private void HandleCardsOpened(Events.Cards.CardsMinigameOpenedEvent e)
		{
			// Same guard as leaving: the other minigame is chosen only while the wheel is idle.
			if (viewStateFsm.State == WheelOfFortune.WheelOfFortuneState.Prepared)
			{
				fsm.SwitchState(new CardStateCtrl());
			}
		}

		private void HandleRefuseQuickPackage(RefuseQuickPackageButtonPressedEvent e)
		{
			// Refusing removes both offer listeners before the view returns to Prepared.
			Pool.Observer.RemoveListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
			Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackage);

			ChangeViewState(WheelOfFortune.WheelOfFortuneState.Prepared);
		}

		private void HandleBuyPackageButtonPressed(BuyQuickPackageButtonPressedEvent e)
		{
			Pool.Observer.RemoveListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
			Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackage);

			// The view enters BuyingInProgress before the purchase request. HandleBuyFinished, fed
			// by the two currency-package processors, brings it back to Prepared.
			ChangeViewState(WheelOfFortune.WheelOfFortuneState.BuyingInProgress);
			Pool.Observer.FireEvent(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Started));
			Pool.Service.Platform.GameMsgProvider.BuyCurrencyPackage(e.Product, ServerEventProcessors.Platform.TransactionOrigin.None);
		}

		private void HandleBuyFinished(bool success, TransactionOrigin e)
		{
            // Success and failure both return the view to Prepared.
            ChangeViewState(WheelOfFortune.WheelOfFortuneState.Prepared);
        }
    }

}
