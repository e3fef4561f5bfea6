namespace Assets.Scripts.Pool.Events.WheelOfFortune
{
    /// <summary>
    /// Payload-free event signalling that the wheel of fortune stopped spinning.
    /// </summary>
    public class WheelOfFortuneSpinningStoppedEvent : AbstractEvent
    {
        public WheelOfFortuneSpinningStoppedEvent()
        {
        }
    }
}
