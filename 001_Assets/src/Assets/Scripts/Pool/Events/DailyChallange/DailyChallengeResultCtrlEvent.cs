/*
 * Controller event that pairs a list of completed task ids, as shorts, with the daily challenge
 * progress. The constructor stores both references as given, without copying.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.DailyChallenges;
using System.Collections.Generic;

namespace Assets.Scripts.Pool.Events.DailyChallange
{
    class DailyChallengeResultCtrlEvent : AbstractControllerEvent
    {
        public List<short> CompletedTasks;
        public DailyChallengeProgress Challenge;

        public DailyChallengeResultCtrlEvent(List<short> completedTasks, DailyChallengeProgress challenge)
        {
            this.CompletedTasks = completedTasks;
            this.Challenge = challenge;
        }
    }
}
