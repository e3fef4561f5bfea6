/*
 * Folds every later XP change event into the first one, which is changed in place. Level, rank and
 * XP keep the largest value, while XP delta, cash reward and coin reward are summed. Each folded
 * event is returned, and the first event is returned only when its summed XP delta is zero.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.User;

namespace Assets.Scripts.Pool.Controller.ServerEventPreProcessor
{
    class XpChangeEventPreprocessor : AbstractControllerEventPreprocessor
    {
        public XpChangeEventPreprocessor()
        {
        }

        public override List<AbstractControllerEvent> PreprocessEventList(List<AbstractControllerEvent> list)
        {
			var result = new List<AbstractControllerEvent>();

            XpChangedServerEvent xpChange = null;

            foreach (var queuedEvent in list)
            {
                var current = queuedEvent as XpChangedServerEvent;
                if (current == null) continue;

                if (xpChange == null)
                {
                    xpChange = current;
                    continue;
                }

                // Example: first {Level 3, XP 100, delta 20}, next {Level 4, XP 150, delta 50}.
                // The first becomes Level 4, XP 150, delta 70, and the result is [next].
                xpChange.Data.Level = Math.Max(xpChange.Data.Level, current.Data.Level);
                xpChange.Data.Rank = Math.Max(xpChange.Data.Rank, current.Data.Rank);
                xpChange.Data.XP = Math.Max(xpChange.Data.XP, current.Data.XP);
                xpChange.Data.XPDelta += current.Data.XPDelta;
                xpChange.Data.RewardCash += current.Data.RewardCash;
                xpChange.Data.RewardCoins += current.Data.RewardCoins;
                result.Add(queuedEvent);
            }

            if (xpChange != null && xpChange.Data.XPDelta == 0)
                result.Add(xpChange);

			return result;
        }
    }
}
