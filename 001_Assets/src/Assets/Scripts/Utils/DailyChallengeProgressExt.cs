/*
 * Extension methods on daily challenge progress. They give the time left until the next start, the
 * current or next day's reward summed for one currency, and whether any task is done.
 */
using Assets.Scripts.Pool.Utils.Time;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.DailyChallenges;

namespace Assets.Scripts.Utils
{
    public static class DailyChallengeProgressExt
    {
        public static System.TimeSpan RemainingTime(this DailyChallengeProgress challenge)
        {
            return TimeUtil.RemainingTime(challenge.NextStart);
        }

        public static Money CurrentDayReward(this DailyChallengeProgress challenge, CurrencyType type)
        {
            int amount = 0;

            // A day's bonus can hold several entries of the same currency, so they are added up.
            // If none match, the result is zero of the requested currency.
            foreach (var money in challenge.Week.CurrentDayBonus)
            {
                if (money.Currency == type)
                {
                    amount += money.Amount;
                }
            }
            
            return new Money(amount, type);
        }
        
        public static Money NextDayReward(this DailyChallengeProgress challenge, CurrencyType type)
        {
            int amount = 0;

            // Indexes the day after the current one; on the last day of the week this wraps to
            // the first day of Days.
            int nextDay = (challenge.Week.CurrentDay + 1) % challenge.Week.Days.Count;
            // For example, with seven days and CurrentDay 6, the index is (6+1)%7 = 0.
            foreach (var money in challenge.Week.Days[nextDay])
            {
                if (money.Currency == type)
                {
                    amount += money.Amount;
                }
            }

            return new Money(amount, type);
        }

        public static bool HasStarted(this DailyChallengeProgress challenge)
        {
            // Counts as started once at least one task is completed. An empty task list gives
            // false.
            foreach (var task in challenge.Tasks)
            {
                if (task.Completed)
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
