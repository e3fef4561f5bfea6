namespace Assets.Scripts.Pool.Events.WheelOfFortune
{
    /// <summary>
    /// Payload-free event signalling that the wheel of fortune started spinning.
    /// </summary>
    public class WheelOfFortuneSpinningStartedEvent : AbstractEvent
    {
        public WheelOfFortuneSpinningStartedEvent()
        {
        }
    }
}
