using Assets.Scripts.Pool.Controller.AppFsm.TutorialEndState;

namespace Assets.Scripts.Pool.Events.TutorialEnd
{
    /// <summary>
    /// Payload-free event signalling that the guest button was pressed.
    /// </summary>
    internal class GuestButtonPressedEvent : AbstractEvent
    {
    }
}
