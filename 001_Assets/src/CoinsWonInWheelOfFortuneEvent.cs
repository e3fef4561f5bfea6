/// <summary>
///     Dispatched when the player has won coins in a wheel of fortune.
/// </summary>
public class CoinsWonInWheelOfFortuneEvent : AbstractEvent
{
    /// <summary>
    /// Coins won in the spin.
    /// </summary>
    public long amount;

    public CoinsWonInWheelOfFortuneEvent(long amount)
    {
        this.amount = amount;
    }
}
