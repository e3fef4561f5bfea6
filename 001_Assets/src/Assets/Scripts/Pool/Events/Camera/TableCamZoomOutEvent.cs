
/*
 * Field-less event; receiving one is its entire message.
 */
namespace Assets.Scripts.Pool.Events.Camera
{
    class TableCamZoomOutEvent : AbstractEvent
    {
        public TableCamZoomOutEvent()
        {
        }
    }
}
