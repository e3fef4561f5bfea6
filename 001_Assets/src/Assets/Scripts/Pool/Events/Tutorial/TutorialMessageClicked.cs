/*
 * Payload-free event signalling that a tutorial message was clicked. Its constructor does nothing.
 */
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;

namespace Assets.Scripts.Pool.Events.Tutorial
{
    public class TutorialMessageClicked : AbstractEvent
    {
        public TutorialMessageClicked()
        {
        }
    }
}
