namespace Drarorel.Multiplayer.Payments
{
    /// <summary>
    /// Payment error codes.
    /// </summary>
    public enum PaymentErrorType : byte
    {
        /// <summary>
        /// None is zero, so a default value means no error. Error is the general failure code.
        /// </summary>
        None = 0,
        Error = 1,
        ChannelNotSupported = 2,
        ChannelResponse = 3,
        ProductIdentifierNotSupported = 4,
        ProductNotFound = 5,
        ProductPriceNotFound = 6,
        /// <summary>
        /// Reports a repeated transaction instead of processing the payment a second time.
        /// </summary>
        TransAlreadyPerformed = 7,
        RequiredValueIsNullOrEmpty = 8,
        UnhandledAction = 9,
        /// <summary>
        /// The payment came back without validation (no data, or an error entry in it).
        /// </summary>
        NotValidated = 10
    }

}
