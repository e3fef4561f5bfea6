namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the random opponent button was pressed.
    /// </summary>
    internal class RandomOpponentButtonPressedEvent : AbstractEvent
    {
    }
}
