namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the benefits button was pressed.
    /// </summary>
    internal class BenefitsButtonPressedEvent : AbstractEvent
    {
    }
}
