namespace Assets.Scripts.Pool.Controller.AppFsm.CardState
{
    public enum CardsState
    {
        Init,
        CurrencyInfo,
        Shuffling,
        ShufflingToCollect,
        Collecting,
        CollectingSpecial,
        CardsReady,
        CardChosen,
        ClaimingReward,
        OfferDuel,
        BuyingInProgress,
    }

    public enum CardsStateStateImpulse
    {
        Dummy
    }

    /// <summary>
    /// UI state information for the cards minigame.
    /// </summary>
    public class CardsFsm : SubFsm<CardsState, CardsStateStateImpulse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardsFsm"/> class.
        /// </summary>
        /// <param name="initialState">Initial state.</param>
        public CardsFsm(CardsState initialState) :
            base(initialState)
        {
            // Transition checks are off and no transitions are defined, so any state can follow
            // any other.
            this.doCheckStateTransition = false;
        }

        protected override void DefineTransitions()
        {
        }

        /// <summary>
        /// Callers pass only the target state; the impulse is a fixed placeholder required by the
        /// base machine.
        /// </summary>
        public void ChangeState(CardsState newState)
        {
            this.ChangeState(newState, CardsStateStateImpulse.Dummy);
        }
    }
}
