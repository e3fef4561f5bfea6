namespace Assets.Scripts.Pool.Events.PreMatch
{
    /// <summary>
    ///     Dispatched when the lobby timeout has been updated.
    /// </summary>
    internal class LobbyTimeoutUpdatedEvent : AbstractEvent
    {
        /// <summary>
        /// New timeout value, in seconds.
        /// </summary>
        public float timeoutInSeconds;

        public LobbyTimeoutUpdatedEvent(float timeoutInSeconds)
        {
            this.timeoutInSeconds = timeoutInSeconds;
        }
    }
}
