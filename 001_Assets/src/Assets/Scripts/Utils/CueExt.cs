/*
 * Extension methods on Cue that compare it with the owner in the global model (level lock,
 * equipped cue). They also measure wear as the gap between each full stat and its current value,
 * and that wear sets the recharge price.
 */
using System;
using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Products;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class CueExt
    {
        public static bool IsLocked(this Cue cue)
        {
            return cue.Level > Pool.Pool.Model.Owner.Level;
        }

        public static bool IsEquipped(this Cue cue)
        {
            return cue.UserProductID == Pool.Pool.Model.Owner.ActiveCueID;
        }

        public static int GetRechargePrice(this Cue c)
        {
            var cue = Pool.Pool.Defs.Cues.GetItemById(c.ID);
            // The recharge price comes from the cue definition looked up by ID, not from the
            // passed instance. A cue with no recharge price costs 0.
            var price = cue.GetPrice("recharge");

            if (price == null)
                return 0;

            // Cost is the per-unit recharge amount times the fraction of summed stats lost. For
            // example, amount 100 with full stats summing to 40 and current stats to 30 gives
            // 0.25, so 25 after rounding up.
            var repairPrice = price.Value.Amount*c.GetDamageAmountDeprecated();

            return Convert.ToInt32(Math.Ceiling(repairPrice));
        }

        public static bool IsDamaged(this Cue cue)
        {
            // True as soon as any one current stat is below its full value.
            return
                cue.CurrentAim < cue.Aim
                || cue.CurrentSpeed < cue.Speed
                || cue.CurrentSpin < cue.Spin
                || cue.CurrentXpBoost < cue.XpBoost;
        }

        private static float GetDamageAmountDeprecated(this Cue cue)
        {
            float currentSum = (cue.Speed + cue.Spin + cue.XpBoost + cue.Aim);

            // Full stats that sum to zero would divide by zero, so they count as undamaged.
            if (currentSum == 0)
                return 0;

            var damagedSum = currentSum - (cue.CurrentSpeed + cue.CurrentSpin + cue.CurrentXpBoost + cue.CurrentAim);

            return damagedSum / currentSum;
        }

        public static float GetDamageAmount(this Cue cue)
        {
            float currentSum = cue.Speed + cue.Spin + cue.XpBoost + cue.Aim;

            if (currentSum == 0)
                return 0;

            float minSum = cue.MinSpeed + cue.MinSpin + cue.MinXpBoost + cue.MinAim;
            float currentDamagedSum = cue.CurrentSpeed + cue.CurrentSpin + cue.CurrentXpBoost + cue.CurrentAim;

            // Scales the loss against the range down to the minimum stats and clamps it to 0..1.
            // For example, full 40, minimum 20 and current 30 give (40-30)/(40-20) = 0.5.
            return MathUtils.Clamp((currentSum - currentDamagedSum) / (currentSum - minSum), 0, 1);
        }
    }
}
