/*
 * Payload-free event signalling that a currency animation has finished.
 */
namespace Assets.Scripts.Pool.Events.UI
{
    internal class CurrencyAnimationDoneEvent : AbstractEvent
    {
    }
}
