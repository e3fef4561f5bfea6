namespace Assets.Scripts.Pool.Events.WheelOfFortune
{
    /// <summary>
    /// Payload-free event signalling that a wheel of fortune reward claim has finished.
    /// </summary>
    public class WheelOfFortuneRewardClaimFinishedEvent : AbstractEvent
    {
        public WheelOfFortuneRewardClaimFinishedEvent()
        {
        }
    }
}
