
/*
 * Field-less event; receiving one is the whole message it carries.
 */
namespace Assets.Scripts.Pool.Events.Club
{
    public class WheelOfFortuneOpenedEvent : AbstractEvent
    {
        public WheelOfFortuneOpenedEvent()
        {
        }
    }
}
