/*
 * Event that carries a coin amount as a long, set once in the constructor.
 */
namespace Assets.Scripts.Pool.Events.FreeCoin
{
    class CoinsCollectedEvent : AbstractEvent
    {
        public long Amount;

        public CoinsCollectedEvent(long amount)
        {
            this.Amount = amount;
        }
    }
}
