using Drarorel.Gameplay;
using Drarorel.Gameplay.Events;

namespace Assets.Scripts.Pool.Events.Camera
{
    class TableCamZoomOutEvent : AbstractEvent
    {
        public TableCamZoomOutEvent()
        {
        }
    }
}
