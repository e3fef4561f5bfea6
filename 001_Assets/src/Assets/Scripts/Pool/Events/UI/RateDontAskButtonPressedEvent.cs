
namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the rate "don't ask" button was pressed.
    /// </summary>
    internal class RateDontAskButtonPressedEvent : AbstractEvent
    {
    }
}
