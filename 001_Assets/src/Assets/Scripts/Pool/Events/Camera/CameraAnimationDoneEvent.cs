/*
 * Event marking the end of a camera animation, tagged through the nested CameraAnimationType enum
 * with which animation finished.
 */
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.ServerEventRouter;

namespace Assets.Scripts.Pool.Events.Camera
{
    public class CameraAnimationDoneEvent : AbstractEvent
    {
        public enum CameraAnimationType
        {
            None,
            MatchStartSlideIn,
            TutorialEnd
        }

        public CameraAnimationType AnimationType;

        /// <summary>
        /// Omitting the argument tags the event as None.
        /// </summary>
        public CameraAnimationDoneEvent(CameraAnimationType animationType = CameraAnimationType.None)
        {
            this.AnimationType = animationType;
        }
    }
}
