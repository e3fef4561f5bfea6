/*
 * Detects daily-challenge tasks that became completed since the last update, then replaces the
 * stored challenge and announces the update. The base class finds the newly completed task indexes
 * and dispatches a DailyChallengeResultCtrlEvent for them; each subclass adds its own way of
 * telling the player through OnCompletedTask, and three of the four subclasses also set a postpone
 * condition tied to their FSM.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortune;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.DailyChallange;
using Assets.Scripts.Pool.View.Notifications;
using Drarorel.Multiplayer.DailyChallenges;
using Drarorel.Multiplayer.Client;
using System;
using System.Collections.Generic;
namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    public class DailyChallengeUpdateEventProcessor : SingleEventProcessor<DailyChallangeUpdateCtrlEvent>
    {
        public DailyChallengeUpdateEventProcessor() { }

        public override void ProcessEvent(DailyChallangeUpdateCtrlEvent e)
        {
            List<short> completedTasks = new List<short>();

            // With no stored challenge, as on the first update, nothing is reported as newly
            // completed; the data is just stored.
            if (Pool.Model.DailyChallenge != null)
            {
                DateTime test = Pool.Model.DailyChallenge.NextStart;
                // Tasks are only compared when both updates share the same NextStart, compared
                // through ToBinary; a different NextStart means a new challenge, so its completed
                // tasks are not reported.
                if (test.ToBinary() == e.Data.NextStart.ToBinary())
                {
                    for (short i = 0; i < e.Data.Tasks.Count; i++)
                    {
                        // A task counts when the stored list has that index and it flips from not
                        // completed to completed. Example: stored [done, open, open] and new
                        // [done, done, open] give [1]; indexes beyond the stored list are skipped.
                        if (Pool.Model.DailyChallenge.Tasks.Count > i && e.Data.Tasks[i].Completed && !Pool.Model.DailyChallenge.Tasks[i].Completed)
                        {
                            completedTasks.Add(i);
                        }
                    }
                }
            }
            if (completedTasks.Count > 0)
            {
                // Runs before the model is overwritten, so Pool.Model.DailyChallenge still holds
                // the previous data during this call.
                OnCompletedTask(completedTasks, e);
            }
            Pool.Model.DailyChallenge = e.Data;

            // Fired for every update, whether or not any task was newly completed.
            Pool.Observer.FireEvent<DailyChallengeUpdateEvent>(new DailyChallengeUpdateEvent(e.Data));
        }

        public virtual void OnCompletedTask(List<short> completedTasks, DailyChallangeUpdateCtrlEvent e)
        {
            Pool.Controller.EventRouter.DispatchEvent(new DailyChallengeResultCtrlEvent(completedTasks, e.Data));
        }
    }
    public class MatchDailyChallengeUpdateEventProcessor : DailyChallengeUpdateEventProcessor
    {
        MatchFsm matchFsm;
        Queue<PoolNotificationData> notificationQueue;

        public MatchDailyChallengeUpdateEventProcessor(MatchFsm matchFsm, Queue<PoolNotificationData> notificationQueue)
        {
            this.matchFsm = matchFsm;
            this.notificationQueue = notificationQueue;
            // True in every match state except TurnStartInited.
            postponeCondition = (AbstractControllerEvent @event) => matchFsm.State != MatchState.TurnStartInited;
        }

        public override void OnCompletedTask(List<short> completedTasks, DailyChallangeUpdateCtrlEvent e)
        {
            base.OnCompletedTask(completedTasks, e);

            foreach (short taskId in completedTasks)
            {
                // Enqueued into the queue passed to the constructor rather than shown directly.
                notificationQueue.Enqueue(new DailyChallengeNotificationInGameData() { TaskId = taskId });
            }
        }
    }
    public class AfterMatchDailyChallengeUpdateEventProcessor : DailyChallengeUpdateEventProcessor
    {
        public AfterMatchDailyChallengeUpdateEventProcessor()
        {
        }

        public override void OnCompletedTask(List<short> completedTasks, DailyChallangeUpdateCtrlEvent e)
        {
            base.OnCompletedTask(completedTasks, e);

            foreach (short taskId in completedTasks)
            {
                // Shown at once as a regular notification; this subclass sets no postpone
                // condition.
                Pool.Notifications.Show(new DailyChallengeNotificationData() { TaskId = taskId });
            }
        }
    }
    public class ClubDailyChallengeUpdateEventProcessor : DailyChallengeUpdateEventProcessor
    {
        ClubFsm clubFsm;

        public ClubDailyChallengeUpdateEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
            // True whenever the club FSM is in any state other than None.
            postponeCondition = (AbstractControllerEvent @event) => clubFsm.State != ClubMenuState.None;
        }

        public override void OnCompletedTask(List<short> completedTasks, DailyChallangeUpdateCtrlEvent e)
        {
            base.OnCompletedTask(completedTasks, e);

            foreach (short taskId in completedTasks)
            {
                // One DailyTaskCompletedEvent per task index, fired after the base dispatch.
                Pool.Observer.FireEvent<DailyTaskCompletedEvent>(new DailyTaskCompletedEvent(taskId));
            }
        }
    }
    public class WofDailyChallengeUpdateEventProcessor : DailyChallengeUpdateEventProcessor
    {
        WheelOfFortuneFsm wofFsm;

        public WofDailyChallengeUpdateEventProcessor(WheelOfFortuneFsm wofFsm)
        {
            this.wofFsm = wofFsm;
            // Opposite form to the other subclasses: true only while the wheel is Rolling.
            postponeCondition = (AbstractControllerEvent @event) => wofFsm.State == WheelOfFortuneState.Rolling;
        }

        public override void OnCompletedTask(List<short> completedTasks, DailyChallangeUpdateCtrlEvent e)
        {
            base.OnCompletedTask(completedTasks, e);

            foreach (short taskId in completedTasks)
            {
                // Uses the in-game notification data, like the match subclass, but shows it
                // directly instead of queuing it.
                Pool.Notifications.Show(new DailyChallengeNotificationInGameData() { TaskId = taskId });
            }
        }
    }
}
