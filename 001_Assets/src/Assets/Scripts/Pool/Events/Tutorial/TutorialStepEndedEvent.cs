using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;

namespace Assets.Scripts.Pool.Events.Tutorial
{
    /// <summary>
    ///  Dispatched when has ended a tutorial step
    /// </summary>
    internal class TutorialStepEndedEvent : AbstractEvent
    {
    }
}
