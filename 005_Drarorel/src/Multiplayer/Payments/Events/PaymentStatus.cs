namespace Drarorel.Multiplayer.Payments.Events
{
    /// <summary>
    /// State of payment event.
    /// </summary>
    public enum PaymentStatus : byte
    {
        /// <summary>
        /// Empty status.
        /// </summary>
        None = 0,

        /// <summary>
        /// Waiting for payment is successful.
        /// </summary>
        Pending = 1,

        /// <summary>
        /// Refund. The payment is successful, and then was canceled.
        /// </summary>
        Refund = 2
    }
}
