
namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the rate button was pressed.
    /// </summary>
    internal class RateButtonPressedEvent : AbstractEvent
    {
    }
}
