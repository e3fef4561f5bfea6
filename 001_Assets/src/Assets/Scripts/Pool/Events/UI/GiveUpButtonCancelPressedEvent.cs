namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the give-up dialog was cancelled.
    /// </summary>
    internal class GiveUpButtonCancelPressedEvent : AbstractEvent
    {
    }
}
