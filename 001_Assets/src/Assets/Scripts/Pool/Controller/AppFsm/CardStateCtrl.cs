/*
 * Runs the cards minigame screen through a CardsFsm that starts at Shuffling; each change of its
 * state is pushed to the screen's view and then triggers ProcessQueuedEvents. TransitionIn
 * registers Observer listeners that TransitionOut removes again, and they turn UI events into
 * CardsFsm states or switch the app FSM to the club or wheel-of-fortune controllers. Selecting a
 * card pays the entry fee with stars first, then cash, and otherwise offers a quick currency
 * package. The buy and refuse listeners for that offer stay attached only until one of them runs,
 * and platform purchase results bring the game back to CardsReady.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm
{
    using ClubState;
    using CardState;
    using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
    using Drarorel.Multiplayer.Content;
    using Assets.Scripts.Pool.Controller.ServerEventProcessors.Minigame;
    using EventProcessorPlatform = Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
    using EventProcessorApp = Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
    using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
    using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;
    using Assets.Scripts.Pool.Events.Cards;
    using Assets.Scripts.Pool.Events;
    using Assets.Scripts.Pool.Events.Club;
    using Assets.Scripts.Pool.Events.UI;
    using Assets.Scripts.Pool.Events.User;
    using Assets.Scripts.Pool.Events.Minigame;
    using Assets.Scripts.Pool.Events.FriendDialogs;

    public class CardStateCtrl : DeferringStateCtrl<CardsScreen>
    {
        private CardsFsm cardsFsm;
        /// <summary>
        /// Entry costs and the ID sent to the server are read from this Drop minigame definition.
        /// </summary>
        private Minigame minigame;
        protected SyncController syncController;

        public CardStateCtrl()
        {
            minigame = Pool.Defs.Minigames.GetMinigame(MinigameTypes.Drop);

            // OnStateChange is subscribed right after construction, so every later ChangeState
            // call reaches HandleStateChange.
            this.cardsFsm = new CardsFsm(CardsState.Shuffling);
            this.cardsFsm.OnStateChange += this.HandleStateChange;

            // The same SyncController instance is given to the resume and connection processors in
            // InitProcessors.
            this.syncController = new SyncController(base.screen);
        }

        protected override void InitProcessors()
        {
            // General...
            base.InitProcessors();
            eventProcessors.Add(new StarsChangeEventProcessor(null));
            eventProcessors.Add(new MinigameResultEventProcessor(minigame));
            eventProcessors.Add(new MinigameFailedEventProcessor());
            // Receives both the card FSM and the screen, so reward claiming can drive state and
            // view outside this class.
            eventProcessors.Add(new CardsClaimRewardEventProcessor(cardsFsm, screen));
            eventProcessors.Add(new EventProcessorApp.ResumeStartedEventProcessor(syncController));
            eventProcessors.Add(new EventProcessorApp.ResumeFinishedEventProcessor(syncController));
            eventProcessors.Add(new EventProcessorApp.ConnectionStatusChangedEventProcessor(syncController));

            // ... platform events
            var boughtProcessor = new EventProcessorPlatform.CurrencyPackageBoughtEventProcessor();
            // Success and failure processors both end in HandleBuyFinished, told apart only by the
            // boolean flag.
            boughtProcessor.OnCurrencyPackageBought += (origin) => HandleBuyFinished(true, origin);

            var failedProvessor = new EventProcessorPlatform.CurrencyPackageBuyingFailedEventProcessor();
            failedProvessor.OnCurrencyPackageBuyingFailed += (origin) => HandleBuyFinished(false, origin);

            eventProcessors.Add(boughtProcessor);
            eventProcessors.Add(failedProvessor);

            eventProcessors.Add(new CurrencyChangedEventProcessor(null));
        }

        public override void TransitionIn()
        {
            Pool.Observer.AddListener<CardsMinigameLeftEvent>(this.HandleCardsLeft);
            // BackButtonPressedEvent shares HandleCardsLeft, which takes AbstractEvent so that
            // either event type fits.
            Pool.Observer.AddListener<BackButtonPressedEvent>(this.HandleCardsLeft);
            Pool.Observer.AddListener<WheelOfFortuneOpenedEvent>(this.HandleWoFOpened);

            Pool.Observer.AddListener<CardSelectedEvent>(this.HandleCardsSelected);
            Pool.Observer.AddListener<CardsShuffledEvent>(this.HandleCardsShuffled);
            Pool.Observer.AddListener<CardTurnedEvent>(this.HandleCardTurned);

            Pool.Observer.AddListener<CurrencyAnimationDoneEvent>(this.HandleCurrencyAnimationDone);

            base.screen.In();
            // TransitionInFinished runs synchronously right after screen.In, without waiting for
            // any screen animation.
            TransitionInFinished();
        }

        public override void TransitionOut()
        {
            // Must mirror TransitionIn listener for listener, or handlers would keep reacting
            // after this controller has left.
            Pool.Observer.RemoveListener<CardsMinigameLeftEvent>(this.HandleCardsLeft);
            Pool.Observer.RemoveListener<BackButtonPressedEvent>(this.HandleCardsLeft);
            Pool.Observer.RemoveListener<WheelOfFortuneOpenedEvent>(this.HandleWoFOpened);

            Pool.Observer.RemoveListener<CardSelectedEvent>(this.HandleCardsSelected);
            Pool.Observer.RemoveListener<CardsShuffledEvent>(this.HandleCardsShuffled);
            Pool.Observer.RemoveListener<CardTurnedEvent>(this.HandleCardTurned);

            Pool.Observer.RemoveListener<CurrencyAnimationDoneEvent>(this.HandleCurrencyAnimationDone);

            base.screen.Out();
            TransitionOutFinished();
        }

        private void HandleCardsLeft(AbstractEvent e)
        {
            this.fsm.SwitchState(new ClubStateCtrl(ClubMenuState.None));
        }

        private void HandleWoFOpened(WheelOfFortuneOpenedEvent e)
        {
            this.fsm.SwitchState(new WheelOfFortuneState.WheelOfFortuneStateCtrl());
        }

        private void HandleCardsSelected(CardSelectedEvent e)
        {
            // CardChosen is set before payment is checked, so even the unaffordable path passes
            // through it until the refuse or buy handlers move on.
            this.cardsFsm.ChangeState(CardsState.CardChosen);

            // Stars take priority: with EntryStars 3 and 5 stars owned, stars are spent even if
            // cash also suffices; with only 2 stars and enough cash, EntryHC cash is spent
            // instead.
            if (Pool.Model.Owner.Stars >= minigame.EntryStars)
            {
                Pool.Observer.FireEvent(new MinigamePaidEvent(MinigamePaidEvent.PaymentType.Stars, minigame.EntryStars));
                Pool.Service.Platform.GameMsgProvider.PlayMinigame(minigame.ID);
            }
            else if (Pool.Model.Owner.Cash >= minigame.EntryHC)
            {
                Pool.Observer.FireEvent(new MinigamePaidEvent(MinigamePaidEvent.PaymentType.Cash, minigame.EntryHC));
                Pool.Service.Platform.GameMsgProvider.PlayMinigame(minigame.ID);
            }
            else
            {
                Pool.Observer.FireEvent(new MinigameFailedEvent());
                // The full cash entry fee is handed to Owner.CalculateMissingMoney, and its result
                // is the amount the quick package offer is built from.
                Drarorel.Multiplayer.Money missingMoney = new Drarorel.Multiplayer.Money(minigame.EntryHC, Drarorel.Multiplayer.CurrencyType.Cash);
                Pool.Observer.FireEvent(new OfferQuickPackageEvent(Pool.Model.Owner.CalculateMissingMoney(missingMoney)));
                // Both listeners are attached here and removed together by whichever of the two
                // button handlers fires first.
                Pool.Observer.AddListener<BuyQuickPackageButtonPressedEvent>(this.HandleBuyPackageButtonPressed);
                Pool.Observer.AddListener<RefuseQuickPackageButtonPressedEvent>(this.HandleRefuseQuickPackage);
            }
        }

        private void HandleCardsShuffled(CardsShuffledEvent e)
        {
            this.cardsFsm.ChangeState(CardsState.CardsReady);
        }

        private void HandleCardTurned(CardTurnedEvent e)
        {
            this.cardsFsm.ChangeState(CardsState.ClaimingReward);
        }

        private void HandleStateChange(CardsState oldState, CardsState newState)
        {
            // View update comes first, so queued events are processed against the new view state.
            base.screen.ChangeViewState(newState);
            this.ProcessQueuedEvents();
        }

        private void HandleCurrencyAnimationDone(CurrencyAnimationDoneEvent e)
        {
            // Changes only the screen's view; cardsFsm keeps its current state and
            // HandleStateChange is not called.
            this.screen.ChangeViewState(CardsState.Shuffling);
        }

        private void HandleRefuseQuickPackage(RefuseQuickPackageButtonPressedEvent e)
        {
            Pool.Observer.RemoveListener<BuyQuickPackageButtonPressedEvent>(this.HandleBuyPackageButtonPressed);
            Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(this.HandleRefuseQuickPackage);

            // Returns to CardsReady so the player can pick a card again after refusing the offer.
            this.cardsFsm.ChangeState(CardsState.CardsReady);
        }

        private void HandleBuyPackageButtonPressed(BuyQuickPackageButtonPressedEvent e)
        {
            Pool.Observer.RemoveListener<BuyQuickPackageButtonPressedEvent>(this.HandleBuyPackageButtonPressed);
            Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(this.HandleRefuseQuickPackage);

            // BuyingInProgress lasts until a platform bought or failed event reaches
            // HandleBuyFinished.
            this.cardsFsm.ChangeState(CardsState.BuyingInProgress);

            Pool.Observer.FireEvent(new Events.Platform.TransactionStateChangeEvent(Events.Platform.TransactionStateChangeEvent.State.Started));
            Pool.Service.Platform.GameMsgProvider.BuyCurrencyPackage(e.Product, EventProcessorPlatform.TransactionOrigin.None);
        }

        /// <summary>
        /// Success and failure are handled alike: either outcome returns the card FSM to
        /// CardsReady.
        /// </summary>
        private void HandleBuyFinished(bool success, EventProcessorPlatform.TransactionOrigin e)
        {
            this.cardsFsm.ChangeState(CardsState.CardsReady);
        }
    }
}
