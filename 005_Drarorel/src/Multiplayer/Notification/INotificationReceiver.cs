namespace Drarorel.Multiplayer.Notification
{
    /// <summary>
    /// Public interface for receiving events from the underlying native notifications system.
    /// </summary>
    public interface INotificationReceiver
    {
        /// <summary>
        /// This method is required in order to receive the native notifications.
        /// </summary>
		/// <param name="registrationId">Device's registration id.</param>
        void DispatchOnUnregistered(string registrationId);

		/// <summary>
		/// This method is required in order to receive the native notifications.
		/// </summary>
		/// <param name="total">Total count of messages which were discarded because could not be delivered to the device.</param>
		void DispatchOnDeleteMessages(string total);

        /// <summary>
        /// This method is required in order to receive the native notifications.
        /// </summary>
		/// <param name="registrationId">The registration id for processing.</param>
        void DispatchOnRegistered(string registrationId);

		/// <summary>
		/// This method is required in order to receive the native notifications.
		/// </summary>
		/// <param name="message">The message received.</param>
		void DispatchOnMessage(string message);

		/// <summary>
		/// This method is required in order to receive the native notifications.
		/// </summary>
		/// <param name="errorId">The error identifier.</param>
		void DispatchOnError(string errorId);
    }
}
