namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the give-up dialog was confirmed.
    /// </summary>
    public class GiveUpButtonOkPressedEvent : AbstractEvent
    {
    }
}
