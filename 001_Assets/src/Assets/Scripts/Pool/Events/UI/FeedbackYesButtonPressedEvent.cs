namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the feedback "yes" button was pressed.
    /// </summary>
    internal class FeedbackYesButtonPressedEvent : AbstractEvent
    {
    }
}
