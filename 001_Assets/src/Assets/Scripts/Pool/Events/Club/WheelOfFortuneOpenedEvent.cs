using Drarorel.Gameplay;
using Drarorel.Gameplay.Events;

namespace Assets.Scripts.Pool.Events.Club
{
    public class WheelOfFortuneOpenedEvent : AbstractEvent
    {
        public WheelOfFortuneOpenedEvent()
        {
        }
    }
}
