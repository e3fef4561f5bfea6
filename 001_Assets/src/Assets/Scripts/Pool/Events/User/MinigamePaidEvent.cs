namespace Assets.Scripts.Pool.Events.User
{
    /// <summary>
    ///     Dispatched by the minigame state when the player want to play on a standard platform.
    /// </summary>
    internal class MinigamePaidEvent : AbstractEvent
    {
        /// <summary>
        /// Says which resource paid for the minigame; Amount is in that resource.
        /// </summary>
        public enum PaymentType
        {
            Stars, Cash
        }

        public PaymentType Type;
        public int Amount;

        public MinigamePaidEvent(PaymentType type, int amount)
        {
            Type = type;
            Amount = amount;
        }
    }
}
