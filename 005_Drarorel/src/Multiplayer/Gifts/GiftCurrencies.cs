namespace Drarorel.Multiplayer.Gifts
{
    /// <summary>
    /// Gift currencies.
    /// </summary>
    public enum GiftCurrencies : byte
    {
        /// <summary>
        /// Cash Currency.
        /// </summary>
        Cash = 0,

        /// <summary>
        /// Coins Currency.
        /// </summary>
        Coins = 1,

        /// <summary>
        /// Product.
        /// </summary>
        Product = 2
    }

}
