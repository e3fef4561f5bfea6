/*
 * Plain event twin of the controller result event: it holds completed task ids and the challenge
 * progress, both stored as given.
 */
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.DailyChallenges;
using System.Collections.Generic;

namespace Assets.Scripts.Pool.Events.DailyChallange
{
    class DailyChallengeResultEvent : AbstractEvent
    {
        public List<short> CompletedTasks;
        public DailyChallengeProgress Challenge;

        public DailyChallengeResultEvent(List<short> completedTasks, DailyChallengeProgress challenge)
        {
            this.CompletedTasks = completedTasks;
            this.Challenge = challenge;
        }
    }
}
