/*
 * Event carrying the Money prize from a claimed wheel of fortune reward.
 */
using Drarorel.Multiplayer;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class WheelOfFortuneRewardClaimedEvent : AbstractEvent
    {
        public Money Prize;

        public WheelOfFortuneRewardClaimedEvent(Money prize)
        {
            Prize = prize;
        }
    }
}
