
/*
 * Two player progress events. One carries XP, level and rank before and after, plus coin and cash
 * rewards, all set once by its constructor; the other has no fields and serves as a bare signal.
 */
namespace Assets.Scripts.Pool.Events.AfterMatch
{
    public class PlayerProgressedEvent : AbstractEvent
    {
        public short OldRank;
        public short NewRank;
        public int OldLevel;
        public int NewLevel;
        public long OldXp;
        public long NewXp;

        public int RewardCoins;
        public int RewardCash;

        /// <summary>
        /// Only the XP pair is required; every other value defaults to zero.
        /// </summary>
        public PlayerProgressedEvent(long oldXp, long newXp, int rewardCoins = 0, int rewardCash = 0,
            int oldLevel = 0, int newLevel = 0, short oldRank = 0, short newRank = 0)
        {
            this.OldXp = oldXp;
            this.NewXp = newXp;

            this.OldLevel = oldLevel;
            this.NewLevel = newLevel;

            this.OldRank = oldRank;
            this.NewRank = newRank;

            this.RewardCoins = rewardCoins;
            this.RewardCash = rewardCash;
        }
    }

    class PlayerProgressSeenEvent : AbstractEvent
    {
        public PlayerProgressSeenEvent()
        {
        }
    }
}
