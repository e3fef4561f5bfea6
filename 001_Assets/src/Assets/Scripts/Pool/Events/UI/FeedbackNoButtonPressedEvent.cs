namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the feedback "no" button was pressed.
    /// </summary>
    internal class FeedbackNoButtonPressedEvent : AbstractEvent
    {
    }
}
