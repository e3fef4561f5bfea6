using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;

namespace Assets.Scripts.Pool.Events.Tutorial
{
    /// <summary>
    ///     Dispatched when an action of a tutorial step is successfully performed
    /// </summary>
    internal class PassedTutorialStepCtrlEvent : AbstractControllerEvent
    {
    }
}
