/*
 * Event holding a reference to an AbstractCameraCut, assigned once by its constructor.
 */
using Assets.Scripts.Pool.View.Camera.Director.Cuts;

namespace Assets.Scripts.Pool.Events.Camera
{
    class CameraCutChangedEvent : AbstractEvent
    {
        public AbstractCameraCut Cut;
        public CameraCutChangedEvent(AbstractCameraCut cut)
        {
            this.Cut = cut;
        }
    }
}
