/*
 * Extends a daily challenge day tile to show star points. After the base tile fills in coins, it
 * sums the StarPoints rewards and writes them as "+N" into the three star texts, so rewards of 10
 * and 5 stars give "+15". All three texts must be assigned.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer;
using System;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp {
   internal class DailyChallengeDayExtraMediator : DailyChallengeDayMediator {
      protected override void UpdateView(Collection<Money> dayReward, Int32 dayIndex, Boolean completed, Boolean today)
      {
         base.UpdateView(dayReward, dayIndex, completed, today);

         Int32 extraStarsAmount = 0;
         foreach (Money reward in dayReward) 
         {
             if (reward.Currency == CurrencyType.StarPoints) { extraStarsAmount += reward.Amount; }
         }

         var totalText = String.Format("+{0}", extraStarsAmount);
         View.TodayStarsText.text = totalText;
         View.TodayDoneStarsText.text = totalText;
         View.ComingStarsText.text = totalText;
      }
   }
}
