namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the like button was pressed.
    /// </summary>
    internal class LikeButtonPressedEvent : AbstractEvent
    {
    }
}
