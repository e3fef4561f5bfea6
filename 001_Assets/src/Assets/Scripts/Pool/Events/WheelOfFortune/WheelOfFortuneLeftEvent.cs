namespace Assets.Scripts.Pool.Events.WheelOfFortune
{
    /// <summary>
    /// Payload-free event signalling that the wheel of fortune was left.
    /// </summary>
    public class WheelOfFortuneLeftEvent : AbstractEvent
    {
        public WheelOfFortuneLeftEvent()
        {
        }
    }
}
