using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;

namespace Assets.Scripts.Pool.Events.Tutorial
{
    /// <summary>
    /// Payload-free event signalling that the tutorial try-again button was pressed.
    /// </summary>
    internal class TryAgainTutorialButtonPressedEvent : AbstractEvent
    {
    }
}
