/*
 * Merges daily challenge result events that share the first one's next start time into that first
 * event, which is changed in place. Each merged later event is returned, and the first event is
 * returned only when its combined completed-task list is empty. Events with a different next start
 * time are neither merged nor returned.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.DailyChallange;

namespace Assets.Scripts.Pool.Controller.ServerEventPreProcessor
{
    class DailyChallengeResultPreprocessor : AbstractControllerEventPreprocessor
    {
        public DailyChallengeResultPreprocessor()
        {
        }

        public override List<AbstractControllerEvent> PreprocessEventList(List<AbstractControllerEvent> list)
        {
			var result = new List<AbstractControllerEvent>();

            DailyChallengeResultCtrlEvent challengeResult = null;

            foreach (var queuedEvent in list)
            {
                var current = queuedEvent as DailyChallengeResultCtrlEvent;
                if (current == null) continue;

                if (challengeResult == null)
                {
                    challengeResult = current;
                    continue;
                }

                var startValue = challengeResult.Challenge.NextStart;
                // Example: E1 with tasks [a], then E2 with the same start and tasks [b]. E1 ends
                // with E2's challenge and tasks [a, b], and the result is [E2].
                if (startValue.ToBinary() == current.Challenge.NextStart.ToBinary())
                {
                    challengeResult.Challenge = current.Challenge;
                    challengeResult.CompletedTasks.AddRange(current.CompletedTasks);
                    result.Add(queuedEvent);
                }
            }

            if (challengeResult != null && challengeResult.CompletedTasks.Count == 0)
                result.Add(challengeResult);

			return result;
        }
    }
}
