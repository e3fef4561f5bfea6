/*
 * Controller event that carries one daily challenge progress object, stored by reference exactly
 * as passed to the constructor.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.DailyChallenges;

namespace Assets.Scripts.Pool.Events.DailyChallange
{
    public class DailyChallangeUpdateCtrlEvent : AbstractControllerEvent
    {
        public DailyChallengeProgress Data;

        public DailyChallangeUpdateCtrlEvent(DailyChallengeProgress data)
        {
            this.Data = data;
        }
    }
}
