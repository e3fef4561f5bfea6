using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;

namespace Assets.Scripts.Pool.Events.Tutorial
{
    /// <summary>
    ///  Dispatched when has started an tutorial step
    /// </summary>
    internal class TutorialStepStartedEvent : AbstractEvent
    {
    }
}
