using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;

namespace Assets.Scripts.Pool.Events.TutorialEnd
{
    /// <summary>
    /// Payload-free event signalling that the tutorial has ended.
    /// </summary>
    internal class TutorialEndedEvent : AbstractEvent
    {
    }
}
