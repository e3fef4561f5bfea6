/*
 * Handles a daily challenge result by switching the club menu to the Challenge state and
 * publishing the completed tasks and the challenge to observers. The event is held back while the
 * club menu is in any state other than None or Challenge.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.DailyChallange;
using Assets.Scripts.Pool.Utils.Time;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Club
{
    class DailyChallengeResultEventProcessor : SingleEventProcessor<DailyChallengeResultCtrlEvent>
    {
        ClubFsm clubFsm;

        public DailyChallengeResultEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
            postponeCondition = (AbstractControllerEvent @event) =>
            {
                var state = clubFsm.State;
                return state != ClubMenuState.None && state != ClubMenuState.Challenge;
            };
        }

        public override int Priority()
        {
            return 49;
        }

        public override void ProcessEvent(DailyChallengeResultCtrlEvent e)
        {
            if (!e.Challenge.Completed)
            {
                var nextStart = e.Challenge.NextStart;
                // For an unfinished challenge, the event's next start is compared with the model's
                // through ToBinary, which also compares the DateTime Kind; on any mismatch the
                // result is dropped with no state change and no event.
                if (nextStart.ToBinary() != Pool.Model.DailyChallenge.NextStart.ToBinary())
                    return;
            }

            clubFsm.ChangeState(ClubMenuState.Challenge);
            
            Pool.Observer.FireEvent(new DailyChallengeResultEvent(e.CompletedTasks, e.Challenge));
        }
    }
}
