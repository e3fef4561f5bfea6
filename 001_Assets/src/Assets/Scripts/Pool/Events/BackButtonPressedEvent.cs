/*
 * Payload-free event whose type alone signals a back button press.
 */
namespace Assets.Scripts.Pool.Events
{
    internal class BackButtonPressedEvent : AbstractEvent
    {
    }
}
