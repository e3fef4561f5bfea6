/*
 * Runs the club (main menu) screen: a menu-level ClubFsm decides which club view is shown, while
 * the app-level fsm inherited from the base class is switched away to the pre-match or
 * wheel-of-fortune controllers. UI events arrive through Pool.Observer listeners that are added in
 * Init and removed in Destroy, and server events go through the preprocessors and processors
 * registered in InitPreprocessors and InitProcessors. Many processors receive viewStateFsm and can
 * move the menu themselves. Every ClubFsm transition calls HandleViewStateChanged, which pushes
 * the new state to the screen. A once-per-interval frame action asks the server for refreshed
 * timers when they run out.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.Application;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;
using Assets.Scripts.Pool.Controller.ServerEventProcessors;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Club;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Assets.Scripts.Pool.Controller.ServerEventPreProcessor;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortuneState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.FreeCoin;
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Utils;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.OfferScreens;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK.Providers;
using UnityEngine;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel.Multiplayer.Context.Game;
using Drarorel.Diagnostics;
using Drarorel.Net;

namespace Assets.Scripts.Pool.Controller.AppFsm
{
    /// <summary>
    /// Screen controller for the club; inherits event queueing, screen, fsm and the processor lists
    /// from DeferringStateCtrl&lt;ClubScreen&gt;.
    /// </summary>
    public class ClubStateCtrl : DeferringStateCtrl<ClubScreen>
    {
        /// <summary>
        /// Menu-level FSM, separate from the app-level fsm; processors built in InitProcessors hold
        /// a reference to it, so they can change the visible menu too.
        /// </summary>
        private ClubFsm viewStateFsm;
        
        /// <summary>
        /// Menu to open with; it seeds the ClubFsm and is applied to the screen again in
        /// TransitionIn.
        /// </summary>
        private readonly ClubMenuState initialState;
        
        /// <summary>
        /// Shared with the resume and connection processors; HandleFreeCoinTimerExpired reads
        /// IsSyncInProgress from it to avoid requesting updates during a sync.
        /// </summary>
        protected SyncController syncController;
        
        /// <summary>
        /// Last state seen on a TransactionStateChangeEvent, including the Started events this
        /// class fires itself; HandleBackButtonPressed ignores the back button while it is Started.
        /// </summary>
        private Events.Platform.TransactionStateChangeEvent.State transactionState;
        
        public ClubStateCtrl(ClubMenuState initialState = ClubMenuState.None)
        {
            this.initialState = initialState;

            syncController = new SyncController(screen);

            viewStateFsm = new ClubFsm(initialState);
            // Every ClubFsm transition, including those made by processors, ends up in
            // HandleViewStateChanged; Destroy removes this subscription.
            viewStateFsm.OnStateChange += HandleViewStateChanged;

            // The list is created here and filled in InitPreprocessors, which only appends to it.
            eventPreprocessors = new List<AbstractControllerEventPreprocessor>();
        }
        
        public override void Init()
        {
            base.Init();

            // Marks the owner as visible while the club is the active controller.
            Pool.Model.Owner.SetState(UserStatus.Visible, null, null);

            // Each listener added here has a matching RemoveListener in Destroy, so the two lists
            // must be edited together; StageBetPaidEvent is handled separately, in TransitionIn
            // and TransitionOut.
            Pool.Observer.AddListener<ClubMenuTriggeredEvent>(HandleClubMenuTriggered);
            Pool.Observer.AddListener<WheelOfFortuneOpenedEvent>(HandleWoFOpened);
            Pool.Observer.AddListener<LoginButtonPressedEvent>(HandleLogin);
            Pool.Observer.AddListener<ClickedInSceneEvent>(HandleClickedInScene);
            Pool.Observer.AddListener<BackButtonPressedEvent>(HandleBackButtonPressed);
            Pool.Observer.AddListener<CurrencyPackageButtonPressedEvent>(HandleCurrencyPackageButtonPressed);
            Pool.Observer.AddListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
            Pool.Observer.AddListener<ProductBuyConfirmedEvent>(HandleProductBuyConfirmed);
            Pool.Observer.AddListener<CueRechargeButtonPressedEvent>(HandleProductRechargeButtonPressed);
            Pool.Observer.AddListener<CueEquipButtonPressedEvent>(HandleCueEquipButtonPressed);
            Pool.Observer.AddListener<CoinsWithdrawPressedEvent>(HandleCoinsCollected);
            Pool.Observer.AddListener<FreeCoinTimerExpiredEvent>(HandleFreeCoinTimerExpired);
            Pool.Observer.AddListener<SeeCollectibleButtonPressedEvent>(HandleItemExamined);
            Pool.Observer.AddListener<PlayerProgressSeenEvent>(HandleSequenceFinished);
            // Two different events share HandleSequenceFinished, which takes an AbstractEvent and
            // only closes the menu.
            Pool.Observer.AddListener<FbLogInFailedEvent>(HandleSequenceFinished);
            Pool.Observer.AddListener<LikeButtonPressedEvent>(HandleLikeButtonPressed);
            Pool.Observer.AddListener<DislikeButtonPressedEvent>(HandleDislikeButtonPressed);
            Pool.Observer.AddListener<RateButtonPressedEvent>(HandleRateButtonPressed);
            Pool.Observer.AddListener<RateAskLaterButtonPressedEvent>(HandleRateAskLaterButtonPressed);
            Pool.Observer.AddListener<RateDontAskButtonPressedEvent>(HandleRateDontAskButtonPressed);
            Pool.Observer.AddListener<FeedbackYesButtonPressedEvent>(HandleFeedbackYesButtonPressed);
            Pool.Observer.AddListener<FeedbackNoButtonPressedEvent>(HandleFeedbackNoButtonPressed);
            Pool.Observer.AddListener<OfferActionButtonPressedEvent>(HandleOfferButtonPressed);
            Pool.Observer.AddListener<CanReceiveInvitesEvent>(HandleCanReceivedInvites);
            Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChanged);

            // Calls HandleLimitedTimeCheck every targetFrameRate frames, so at the target frame
            // rate it runs about once per second; Destroy removes it.
            Pool.Controller.FrameUpdateController.EveryNthFrame(Application.targetFrameRate, HandleLimitedTimeCheck);
        }
        
        public override void Destroy()
        {
            base.Destroy();
            
            Pool.Observer.RemoveListener<ClubMenuTriggeredEvent>(HandleClubMenuTriggered);
            Pool.Observer.RemoveListener<WheelOfFortuneOpenedEvent>(HandleWoFOpened);
            Pool.Observer.RemoveListener<LoginButtonPressedEvent>(HandleLogin);
            Pool.Observer.RemoveListener<ClickedInSceneEvent>(HandleClickedInScene);
            Pool.Observer.RemoveListener<BackButtonPressedEvent>(HandleBackButtonPressed);
            Pool.Observer.RemoveListener<CurrencyPackageButtonPressedEvent>(HandleCurrencyPackageButtonPressed);
            Pool.Observer.RemoveListener<BuyQuickPackageButtonPressedEvent>(HandleBuyPackageButtonPressed);
            Pool.Observer.RemoveListener<ProductBuyConfirmedEvent>(HandleProductBuyConfirmed);
            Pool.Observer.RemoveListener<CoinsWithdrawPressedEvent>(HandleCoinsCollected);
            Pool.Observer.RemoveListener<CueRechargeButtonPressedEvent>(HandleProductRechargeButtonPressed);
            Pool.Observer.RemoveListener<CueEquipButtonPressedEvent>(HandleCueEquipButtonPressed);
            Pool.Observer.RemoveListener<SeeCollectibleButtonPressedEvent>(HandleItemExamined);
            Pool.Observer.RemoveListener<FreeCoinTimerExpiredEvent>(HandleFreeCoinTimerExpired);
            Pool.Observer.RemoveListener<PlayerProgressSeenEvent>(HandleSequenceFinished);
            Pool.Observer.RemoveListener<FbLogInFailedEvent>(HandleSequenceFinished);
            Pool.Observer.RemoveListener<LikeButtonPressedEvent>(HandleLikeButtonPressed);
            Pool.Observer.RemoveListener<DislikeButtonPressedEvent>(HandleDislikeButtonPressed);
            Pool.Observer.RemoveListener<RateButtonPressedEvent>(HandleRateButtonPressed);
            Pool.Observer.RemoveListener<RateAskLaterButtonPressedEvent>(HandleRateAskLaterButtonPressed);
            Pool.Observer.RemoveListener<RateDontAskButtonPressedEvent>(HandleRateDontAskButtonPressed);
            Pool.Observer.RemoveListener<FeedbackYesButtonPressedEvent>(HandleFeedbackYesButtonPressed);
            Pool.Observer.RemoveListener<FeedbackNoButtonPressedEvent>(HandleFeedbackNoButtonPressed);
            Pool.Observer.RemoveListener<OfferActionButtonPressedEvent>(HandleOfferButtonPressed);
            Pool.Observer.RemoveListener<CanReceiveInvitesEvent>(HandleCanReceivedInvites);
            Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChanged);

            // Detaches from the FSM so later transitions no longer reach this controller or its
            // screen.
            viewStateFsm.OnStateChange -= HandleViewStateChanged;
            Pool.Controller.FrameUpdateController.RemoveFrameAction(HandleLimitedTimeCheck);
        }

        protected override void InitProcessors()
        {
            base.InitProcessors();

            // Processors that take viewStateFsm can change the club menu when their server event
            // arrives.
            eventProcessors.Add(new ClubUserLoggedInEventProcessor(viewStateFsm));
            eventProcessors.Add(new FreeCoinStateChangeEventProcessor());
            eventProcessors.Add(new RestartAppRequestEventProcessor());
            eventProcessors.Add(new CurrencyChangedEventProcessor());
            eventProcessors.Add(new GameModifiedEventProcessor());
            eventProcessors.Add(new ApplicationModifiedEventProcessor());
            eventProcessors.Add(new UserStatsChangeEventProcessor());
            eventProcessors.Add(new AttractivityChangeEventProcessor());
            eventProcessors.Add(new NewCollectibleEventProcessor());
            eventProcessors.Add(new StarsChangeEventProcessor());
            // These three share syncController, which tracks whether a resume sync is running.
            eventProcessors.Add(new ResumeStartedEventProcessor(syncController));
            eventProcessors.Add(new ResumeFinishedEventProcessor(syncController));
            eventProcessors.Add(new ConnectionStatusChangedEventProcessor(syncController));
            eventProcessors.Add(new ProductBoughtEventProcessor(viewStateFsm));
            eventProcessors.Add(new ProductBuyingFailedEventProcessor(viewStateFsm));
            eventProcessors.Add(new PayablesLoadedEventProcessor(viewStateFsm));
            eventProcessors.Add(new CueRechargedEventProcessor(viewStateFsm));
            eventProcessors.Add(new CueRechargingFailedEventProcessor(viewStateFsm));
            eventProcessors.Add(new UnlockedCuesEventProcessor(viewStateFsm));
            eventProcessors.Add(new UnlockedCollectiblesEventProcessor(viewStateFsm));
            eventProcessors.Add(new XpChangeEventProcessor(viewStateFsm));
            eventProcessors.Add(new ShowRateMyAppEventProcessor(viewStateFsm));
            eventProcessors.Add(new ShowLikeMyAppEventProcessor(viewStateFsm));
            eventProcessors.Add(new ClubDailyChallengeUpdateEventProcessor(viewStateFsm));
            eventProcessors.Add(new DailyChallengeResultEventProcessor(viewStateFsm));
            eventProcessors.Add(new NewOfferEventProcessor(viewStateFsm));
            eventProcessors.Add(new ClubInviteEventProcessor(viewStateFsm, Pool.Controller.Friends));
            eventProcessors.Add(new ClubCanceledInviteEventProcessor(viewStateFsm, Pool.Controller.Friends));
            eventProcessors.Add(new PostponedInviteEventProcessor(viewStateFsm, Pool.Controller.Friends));
            // This one gets the app-level fsm rather than the menu FSM.
            eventProcessors.Add(new ClubInviteStatusChangedEventProcessor(fsm));
            // Server-control room events are accepted but produce no action while in the club.
            eventProcessors.Add(new IgnoringEventProcessor<Events.Platform.Room.ServerControlServerEvent>());

            var currencyPackageBoughtEventProcessor = new CurrencyPackageBoughtEventProcessor();
            // Both outcomes of a currency package purchase lead to HandleBuyFinished, which takes
            // the view back to the shop the purchase started from; the callbacks are attached
            // before the processors are added.
            currencyPackageBoughtEventProcessor.OnCurrencyPackageBought += (TransactionOrigin origin) => HandleBuyFinished(true, origin);
            var currencyPackageBuyingFailedEventProcessor = new CurrencyPackageBuyingFailedEventProcessor();
            currencyPackageBuyingFailedEventProcessor.OnCurrencyPackageBuyingFailed += (TransactionOrigin origin) => HandleBuyFinished(false, origin);
            eventProcessors.Add(currencyPackageBoughtEventProcessor);
            eventProcessors.Add(currencyPackageBuyingFailedEventProcessor);
        }

        protected override void InitPreprocessors()
        {
            base.InitPreprocessors();
            eventPreprocessors.Add(new FriendInviteEventPreprocessor());
            eventPreprocessors.Add(new XpChangeEventPreprocessor());
            eventPreprocessors.Add(new DailyChallengeResultPreprocessor());
        }

        public override void TransitionIn()
        {
            // Registered only while the screen is in, so a paid stage bet switches to the
            // pre-match controller only from an active club screen.
            Pool.Observer.AddListener<StageBetPaidEvent>(HandleMatchBetPaid);
            
            screen.In();
            // The screen is given the constructor's initial menu directly, not through the FSM, so
            // this does not raise HandleViewStateChanged.
            screen.SetViewState(initialState);

            TransitionInFinished();
        }
        
        public override void TransitionOut()
        {
            Pool.Observer.RemoveListener<StageBetPaidEvent>(HandleMatchBetPaid);
            screen.Out();

            TransitionOutFinished();
        }
        
        private void ChangeViewState(ClubMenuState state)
        {
            // ClubStateImpulse.Dummy is passed as the impulse for every menu change made through
            // this helper.
            viewStateFsm.ChangeState(state, ClubStateImpulse.Dummy);
        }
        
        /// <summary>
        /// Runs on every ClubFsm transition; queued events are handled first, and those events may
        /// move the FSM again.
        /// </summary>
        private void HandleViewStateChanged(ClubMenuState prevState, ClubMenuState newState)
        {
            ProcessQueuedEvents();

            // The screen is updated only for a real change, and only if newState is still current;
            // when a queued event has already moved the FSM on, the later transition updates the
            // screen and this stale one is skipped.
            if (prevState != newState && newState == viewStateFsm.State)
            {
                try
                {
                    screen.SetViewState(newState);
                }
                catch (Exception e)
                {
                    // A failure while the screen switches views is logged and not rethrown, so the
                    // FSM state remains as it is even if the view did not follow.
                    Logger.WriteError(e, "ClubStateCtrl.HandleViewStateChanged", "Error during changing view state " + e.Message);
                }
            }
        }

        private void HandleCanReceivedInvites(CanReceiveInvitesEvent e)
        {
            // When invites can be received again, queued events are handled straight away instead
            // of waiting for the next view change.
            ProcessQueuedEvents();
        }

        private void HandleCoinsCollected(CoinsWithdrawPressedEvent e)
        {
            Pool.Service.Platform.GameMsgProvider.CollectFreeCoins();
        }

        private void HandleFreeCoinTimerExpired(FreeCoinTimerExpiredEvent e)
        {
            // Skipped while a resume sync runs; the periodic check in HandleLimitedTimeCheck asks
            // again later.
            if (!syncController.IsSyncInProgress)
            {
                Pool.Service.Platform.GameMsgProvider.UpdateFreeCoins();
            }
        }

        private void HandleItemExamined(SeeCollectibleButtonPressedEvent e)
        {
            // Switches to the detail view first and then fires the event carrying the collectible
            // definition looked up by id.
            ChangeViewState(ClubMenuState.ItemDetail);
            Pool.Observer.FireEvent(new CollectibleItemShownEvent(Pool.Defs.Collectibles.GetItemById(e.CollectibleId)));
        }

        private void HandleLogin(LoginButtonPressedEvent e)
        {
            // Shows the in-progress view first; the button then works as a toggle, logging out
            // when the current login is Facebook and starting a Facebook login when it is not.
            ChangeViewState(ClubMenuState.LoginInProgress);
            
            if (Pool.Service.Platform.LoginManager.IsFacebook)
            {
                Pool.Service.Platform.LoginManager.Logout();
            }
            else
            {
                Pool.Service.Platform.LoginManager.LoginFacebook();
            }
        }

        /// <summary>
        /// Opens a menu in response to a button press; pressing the button of the menu that is
        /// already open sends the FSM to the zero value of ClubMenuState instead, which toggles
        /// that menu.
        /// </summary>
        private void HandleClubMenuTriggered(ClubMenuTriggeredEvent e)
        {
            // The package definitions are parsed on demand before any currency shop menu opens,
            // when none are loaded yet.
            if (ClubFsm.GetStateGroup(e.TargetMenu) == ClubMenuStateGroup.CurrencyShop && Pool.Defs.ArePackageDefinitionsEmpty())
            {
                Pool.Service.Platform.Context.ProfileParser.ParsePayables(Pool.Service.Platform.Context.Game);
            }
            
            // For avatar menu, target is always user profile
            if (e.TargetMenu == ClubMenuState.UserProfile && viewStateFsm.State == ClubMenuState.UserProfile)
            {
                // From the profile, the profile button moves on to the avatar menu that matches
                // the category of the avatar the owner has.
                var ownedAvatarCategory = Pool.Model.Owner.GameAvatarCategory;
                viewStateFsm.ChangeState(ClubFsm.GetStateByAvatarCategory(ownedAvatarCategory));
            }
            else
            if (ClubFsm.GetStateGroup(e.TargetMenu) == ClubMenuStateGroup.Cues)
            {
                // When no menu is open and the active cue is damaged, the cues button opens the
                // owned-cues list instead of the requested cue menu, so the cue can be recharged
                // there.
                if (viewStateFsm.State == ClubMenuState.None && Pool.Model.Owner.ActiveCue.IsDamaged())
                {
                    viewStateFsm.ChangeState(ClubMenuState.CuesOwned);
                }
                else
                {
                    viewStateFsm.ChangeState(e.TargetMenu == viewStateFsm.State ? 0 : e.TargetMenu);
                }
            }
            else
            {
                viewStateFsm.ChangeState(e.TargetMenu == viewStateFsm.State ? 0 : e.TargetMenu);
            }
        }
        
        private void HandleBackButtonPressed(BackButtonPressedEvent e)
        {
            // With no menu open, back quits the application.
            if (viewStateFsm.State == ClubMenuState.None)
            {
                Application.Quit();
            }

            // Back is ignored during a transaction and while the progress sequence or the buying
            // view is shown, so those flows cannot be left half way.
            if (transactionState == Events.Platform.TransactionStateChangeEvent.State.Started
                || viewStateFsm.State == ClubMenuState.PlayerProgress
                || viewStateFsm.State == ClubMenuState.BuyingInProgress)
            {
                return;
            }
            
            // An avatar menu steps back to the user profile; every other menu goes back to no
            // menu.
            if (ClubFsm.GetStateGroup(viewStateFsm.State) == ClubMenuStateGroup.Avatars)
            {
                ChangeViewState(ClubMenuState.UserProfile);
                return;
            }

            ChangeViewState(ClubMenuState.None);
        }
        
        private void HandleClickedInScene(ClickedInSceneEvent e)
        {
        }

        private void HandleSequenceFinished(AbstractEvent e)
        {
            ChangeViewState(ClubMenuState.None);
        }
        
        private void HandleMatchBetPaid(StageBetPaidEvent e)
        {
            // Leaves the club for the pre-match controller, using the stage definition for the
            // paid stage and the bet type from the event.
            fsm.SwitchState(new PreMatchStateCtrl(Pool.Defs.Stages.GetItemById(e.StageId), e.Type));
        }
        
        private void HandleProductBuyConfirmed(ProductBuyConfirmedEvent e)
        {
            // A product without a "buy" price is ignored without any feedback.
            var price = e.Product.GetPrice("buy");
            if (price == null)
            {
                return;
            }
            // CanSpendCurrency returns an exception when the owner cannot pay, or null when the
            // owner can; a returned exception goes to the observer and the purchase stops before
            // anything is sent.
            var resourceException = Pool.Controller.Resources.CanSpendCurrency(price.Value.Currency, price.Value.Amount, PoolResourceController.Reason.Buying);
            if (resourceException != null)
            {
                CommonLocator.Observer.ThrowException(resourceException);
                return;
            }
            
            // Announcing Started also sets transactionState through this class's own listener,
            // which blocks the back button.
            Pool.Observer.FireEvent(new Events.Platform.TransactionStateChangeEvent(Events.Platform.TransactionStateChangeEvent.State.Started));
            
            // Animates the price leaving the balance from the buy button, using a negative amount.
            screen.TransferCurrency(price.Value.Currency, -price.Value.Amount, 1f, e.BuyButtonPosition);
            
            // The buying view is shown only after 1.5 seconds, giving the currency animation time
            // to play, while the buy request below is sent right away.
            DelayedActions.WaitFor(1.5f, () => {
                ChangeViewState(ClubMenuState.BuyingInProgress);
            });
            
            Pool.Service.Platform.GameMsgProvider.BuyProduct(e.Product.ID);
        }
        
        private void HandleCueEquipButtonPressed(CueEquipButtonPressedEvent e)
        {
            // Equipping is only allowed for a cue found in the inventory; other ids are ignored.
            if (Pool.Model.Inv.GetCue(e.CueId) == null)
            {
                return;
            }
            
            Pool.Model.Owner.SetActiveCue(e.CueId);
        }
        
        private void HandleProductRechargeButtonPressed(CueRechargeButtonPressedEvent e)
        {
            // The currency comes from the cue definition's "recharge" price, while the amount is
            // the instance's current recharge price, which is what the owner is checked for and
            // charged.
            var cue = Pool.Defs.Cues.GetItemById(e.Cue.ID);
            var price = cue.GetPrice("recharge");
            if (price == null)
            {
                return;
            }
            
            var currentPrice = e.Cue.GetRechargePrice();
            var resourceException = Pool.Controller.Resources.CanSpendCurrency(price.Value.Currency, currentPrice, PoolResourceController.Reason.Buying);
            if (resourceException != null)
            {
                CommonLocator.Observer.ThrowException(resourceException);
                return;
            }
            
            Pool.Observer.FireEvent(new Events.Platform.TransactionStateChangeEvent(Events.Platform.TransactionStateChangeEvent.State.Started));
            
            screen.TransferCurrency(price.Value.Currency, -currentPrice, 1f, e.TargetMoneyPosition);
            
            // Waits 3 seconds before showing the buying view, compared with 1.5 seconds for a
            // product purchase.
            DelayedActions.WaitFor(3f, () => {
                ChangeViewState(ClubMenuState.BuyingInProgress);
            });
            
            // Sends the started event first and then the recharge request, both keyed by the owned
            // cue's UserProductID.
            Pool.Observer.FireEvent(new CueRechargingStartedEvent(e.Cue.UserProductID));
            Pool.Service.Platform.GameMsgProvider.RechargeCue(e.Cue.UserProductID);
        }
        
        private void HandleCurrencyPackageButtonPressed(CurrencyPackageButtonPressedEvent e)
        {
            // Repeated presses while a purchase is running are ignored.
            if (viewStateFsm.State == ClubMenuState.BuyingInProgress)
            {
                return;
            }
            
            ChangeViewState(ClubMenuState.BuyingInProgress);

            // The origin records which shop should be shown once the purchase ends: Coins gives
            // CoinsShop and Cash gives CashShop. MergedCash gives ProductShop only for an avatar
            // product; any other case stays None, which HandleBuyFinished maps back to no open
            // menu.
            var origin = TransactionOrigin.None;
            switch (e.Currency)
            {
                case CurrencyType.Coins: 
                    origin = TransactionOrigin.CoinsShop; break;
                case CurrencyType.Cash: 
                    origin = TransactionOrigin.CashShop; break;
                case CurrencyType.MergedCash:
                    if (e.Product.PayableProduct.Group == "avatar")
                        origin = TransactionOrigin.ProductShop; break;
            }
            
            Pool.Observer.FireEvent(new Events.Platform.TransactionStateChangeEvent(Events.Platform.TransactionStateChangeEvent.State.Started));
            Pool.Service.Platform.GameMsgProvider.BuyCurrencyPackage(e.Product, origin);
        }
        
        /// <summary>
        /// Quick packages are bought with origin None and without the buying view, so when they
        /// finish the menu is closed.
        /// </summary>
        private void HandleBuyPackageButtonPressed(BuyQuickPackageButtonPressedEvent e)
        {
            Pool.Observer.FireEvent(new Events.Platform.TransactionStateChangeEvent(Events.Platform.TransactionStateChangeEvent.State.Started));
            Pool.Service.Platform.GameMsgProvider.BuyCurrencyPackage(e.Product, TransactionOrigin.None);
        }
        
        /// <summary>
        /// Sends an offer button to its handler by action type; any action type not listed here is
        /// ignored.
        /// </summary>
        private void HandleOfferButtonPressed(OfferActionButtonPressedEvent e)
        {
            switch (e.Action)
            {
                case OfferScreenButtonActionTypes.BuyProduct:
                    PerformOfferBuy(e.AdditionalData, e.ButtonPosition);
                    break;
                case OfferScreenButtonActionTypes.BuyCurrencyPackage:
                    PerformOfferBuyPackage(e.AdditionalData);
                    break;
                case OfferScreenButtonActionTypes.GoTo:
                    PerformOfferGoTo(e.AdditionalData);
                    break;
                case OfferScreenButtonActionTypes.GoToAndFind:
                    PerformOfferGoToAndFind(e.AdditionalData);
                    break;
            }
        }

        private void HandleLikeButtonPressed(LikeButtonPressedEvent e)
        {
            PoolAnalytics.LogGameAction("rate-like", "social", "rate-app", "like-game");
            
            // A like hands over to the rate-my-app flow through the event router and closes the
            // current menu.
            Pool.Controller.EventRouter.DispatchEvent(new ShowRateMyAppCtrlEvent());
            ChangeViewState(ClubMenuState.None);
        }
        
        private void HandleDislikeButtonPressed(DislikeButtonPressedEvent e)
        {
            PoolAnalytics.LogGameAction("rate-not-like", "social", "rate-app", "like-game");

            // SkipFeedback is raised by the feedback "no" button. Once it is above zero, a dislike
            // stops the rating prompts and skips the feedback view; for example, after one "no"
            // (SkipFeedback 1), the next dislike sets WantsToRateApp to false and closes the menu.
            if (Pool.Model.Owner.SkipFeedback > 0)
            {
                Pool.Model.Owner.WantsToRateApp = false;

                ChangeViewState(ClubMenuState.None);
            }
            else
            {
                ChangeViewState(ClubMenuState.Feedback);
            }
        }
        
        private void HandleFeedbackYesButtonPressed(FeedbackYesButtonPressedEvent e)
        {
            PoolAnalytics.LogGameAction("rate-feedback-yes", "social", "rate-app", "feedback");
            // Opens the contact form of the support provider taken from ProviderContainer, then
            // turns off rating prompts.
            ProviderContainer.Get<ISupportProvider>().ShowContactForm();
            Pool.Model.Owner.WantsToRateApp = false;
            ChangeViewState(ClubMenuState.None);
        }
        
        private void HandleFeedbackNoButtonPressed(FeedbackNoButtonPressedEvent e)
        {
            PoolAnalytics.LogGameAction("rate-feedback-no", "social", "rate-app", "feedback");
            
            Pool.Model.Owner.SkipFeedback += 1;

            ChangeViewState(ClubMenuState.None);
        }
        
        private void HandleRateButtonPressed(RateButtonPressedEvent e)
        {
            // Read before anything changes, so the analytics label tells a first prompt ("rate")
            // from a reminder ("rate-remind").
            var afterRemind = Pool.Model.Owner.AlreadySeenRateAppPopUp;
            Application.OpenURL("market://details?id=com.example.app");
            PoolAnalytics.LogGameAction("rate-ok", "social", "rate-app", !afterRemind ? "rate" : "rate-remind");

            Pool.Model.Owner.WantsToRateApp = false;
            ChangeViewState(ClubMenuState.None);
        }
        
        private void HandleRateAskLaterButtonPressed(RateAskLaterButtonPressedEvent e)
        {
            var afterRemind = Pool.Model.Owner.AlreadySeenRateAppPopUp;
            PoolAnalytics.LogGameAction("rate-later", "social", "rate-app", !afterRemind ? "rate" : "rate-remind");
            // Records that the prompt was seen, so the next rate or later press is logged as a
            // reminder.
            Pool.Model.Owner.AlreadySeenRateAppPopUp = true;
            ChangeViewState(ClubMenuState.None);
        }
        
        private void HandleRateDontAskButtonPressed(RateDontAskButtonPressedEvent e)
        {
            PoolAnalytics.LogGameAction("rate-no-again", "social", "rate-app", "rate-remind");

            Pool.Model.Owner.WantsToRateApp = false;
            ChangeViewState(ClubMenuState.None);
        }

        /// <summary>
        /// Shows the view that matches the purchase origin, whether the purchase succeeded or
        /// failed; success is not used here.
        /// </summary>
        private void HandleBuyFinished(bool success, TransactionOrigin origin)
        {
            if (origin == TransactionOrigin.CoinsShop)
                viewStateFsm.ChangeState(ClubMenuState.CoinsShop);
            if (origin == TransactionOrigin.CashShop)
                viewStateFsm.ChangeState(ClubMenuState.CashShop);
            if (origin == TransactionOrigin.None)
                viewStateFsm.ChangeState(ClubMenuState.None);
            if (origin == TransactionOrigin.ProductShop)
                viewStateFsm.ChangeState(ClubMenuState.PremiumAvatarShop);
        }

        private void HandleTransactionStateChanged(TransactionStateChangeEvent e)
        {
            // Keeps the latest transaction state, which HandleBackButtonPressed reads.
            transactionState = e.state;
        }

        /// <summary>
        /// Countdowns of checks left before the next server request is allowed; each one is set to
        /// 10 after a request.
        /// </summary>
        private int dailyChallengeTimeCheckSkip = 0;
        private int freeCoinTimeCheckSkip = 0;
        /**
         * Used to check approach time of various timers connected with club menu,
         * so that it is possible to ask for update in one second of earlier
         */
        private void HandleLimitedTimeCheck()
        {
            // Decrements without going below zero. After a request sets it to 10, it reaches 0
            // again ten checks later, roughly ten seconds at the target frame rate, so a request
            // is sent at most once per ten checks.
            dailyChallengeTimeCheckSkip = Math.Max(0, dailyChallengeTimeCheckSkip - 1);

            if (Pool.Model.DailyChallenge != null)
            {
                // TotalSeconds is truncated toward zero, so this matches only remaining times
                // strictly between -1 and 1 seconds; for example 0.7 and -0.4 both give 0, while
                // -1.2 gives -1 and no longer triggers.
                if ((int)Pool.Model.DailyChallenge.RemainingTime().TotalSeconds == 0
                    && dailyChallengeTimeCheckSkip == 0)
                {
                    Pool.Service.Platform.GameMsgProvider.UpdateDailyChallenge();
                    dailyChallengeTimeCheckSkip = 10;
                }
            }

            freeCoinTimeCheckSkip = Math.Max(0, freeCoinTimeCheckSkip - 1);

            // Same throttled pattern for free coins, applied when the seconds to the next income
            // reach 0.
            if (Pool.Model.FreeCoinsState != null
                && Pool.Model.FreeCoinsState.GetSecondsToNextIncome() == 0
                && freeCoinTimeCheckSkip == 0)
            {
                Pool.Service.Platform.GameMsgProvider.UpdateFreeCoins();
                freeCoinTimeCheckSkip = 10;
            }
        }

        private void HandleWoFOpened(WheelOfFortuneOpenedEvent e)
        {
            // Leaves the club for the wheel-of-fortune controller through the app-level fsm.
            fsm.SwitchState(new WheelOfFortuneStateCtrl());
        }

        private void PerformOfferBuy(CustomTable data, Vector3 moneyTarget)
        {
            // The offer data holds the product id as a string; when it is missing nothing happens.
            var product = data.GetString("product");
            if (product == null)
            {
                return;
            }

            // The string is parsed as a short; short.Parse throws for text that is not a number in
            // the short range.
            var gameProduct = Pool.Defs.GetGameProduct(short.Parse(product));
            
            // Fires the normal purchase event, so an offer purchase goes through
            // HandleProductBuyConfirmed and its price and funds checks.
            Pool.Observer.FireEvent(new ProductBuyConfirmedEvent(gameProduct, moneyTarget));
        }

        private void PerformOfferBuyPackage(CustomTable data)
        {
            var product = data.GetString("product");
            if (product == null)
            {
                return;
            }

            // Looks the store product up by the string id, and stops if the product is unknown.
            var storeProduct = Pool.Defs.GetStoreProduct(product);

            if (storeProduct == null)
            {
                return;
            }
            
            ChangeViewState(ClubMenuState.BuyingInProgress);
            // Buys with origin None, so when the purchase ends the menu is closed.
            Pool.Service.Platform.GameMsgProvider.BuyCurrencyPackage(storeProduct, TransactionOrigin.None);
        }
        
        private void PerformOfferGoTo(CustomTable data)
        {
            // Maps an offer target string to a club menu; "ShopBundle" and unknown or missing
            // targets leave the current view unchanged.
            var target = data.GetString("target");
            switch (target)
            {
                case "AvatarPremium":
                    ChangeViewState(ClubMenuState.PremiumAvatarShop);
                    break;
                case "CuesStandard":
                    ChangeViewState(ClubMenuState.StandardCuesShop);
                    break;
                case "CuesPremium":
                    ChangeViewState(ClubMenuState.PremiumCuesShop);
                    break;
                case "CuesOwned":
                    ChangeViewState(ClubMenuState.CuesOwned);
                    break;
                case "CollectionsStandard":
                    ChangeViewState(ClubMenuState.StandardCollectionShop);
                    break;
                case "CollectionsPremium":
                    ChangeViewState(ClubMenuState.PremiumCollectionShop);
                    break;
                case "CollectionsOwned":
                    ChangeViewState(ClubMenuState.CollectionsOwned);
                    break;
                case "ShopCoins":
                    ChangeViewState(ClubMenuState.CoinsShop);
                    break;
                case "ShopCash":
                    ChangeViewState(ClubMenuState.CashShop);
                    break;
                case "ShopBundle":
                    break;
                case "StageSelection":
                    ChangeViewState(ClubMenuState.StageSelectionPvP);
                    break;
                default:
                    break;
            }
        }

        private void PerformOfferGoToAndFind(CustomTable data)
        {
            // Does the same navigation as PerformOfferGoTo.
            PerformOfferGoTo(data);
        }
    }
}
