namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the give-up button was pressed.
    /// </summary>
    internal class GiveUpButtonPressedEvent : AbstractEvent
    {
    }
}
