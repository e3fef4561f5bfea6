/*
 * Plain event that carries a daily challenge progress object. The constructor stores the reference
 * without copying or checking it.
 */
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.DailyChallenges;

namespace Assets.Scripts.Pool.Events.DailyChallange
{
    class DailyChallengeUpdateEvent : AbstractEvent
    {
        public DailyChallengeProgress DailyChallengeProgress;

        public DailyChallengeUpdateEvent(DailyChallengeProgress dailyChallengeProgress)
        {
            this.DailyChallengeProgress = dailyChallengeProgress;
        }
    }
}
