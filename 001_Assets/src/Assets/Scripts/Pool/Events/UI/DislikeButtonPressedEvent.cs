namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the dislike button was pressed.
    /// </summary>
    internal class DislikeButtonPressedEvent : AbstractEvent
    {
    }
}
