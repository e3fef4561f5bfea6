
namespace Assets.Scripts.Pool.Events.UI
{
    /// <summary>
    /// Payload-free event signalling that the rate "ask later" button was pressed.
    /// </summary>
    internal class RateAskLaterButtonPressedEvent : AbstractEvent
    {
    }
}
