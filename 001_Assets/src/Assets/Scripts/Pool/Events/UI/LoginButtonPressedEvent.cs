namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the login button was pressed.
    /// </summary>
    internal class LoginButtonPressedEvent : AbstractEvent
    {
    }
}
