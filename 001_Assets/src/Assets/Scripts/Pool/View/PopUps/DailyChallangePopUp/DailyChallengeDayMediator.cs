/*
 * Drives one day tile of the daily challenge popup. Init remembers whether the tile is today and
 * fills the view. The view shows the day's coin reward, marks the day's icon and number, and turns
 * on exactly one of four state groups. ForceInComplete puts a tile back into its unfinished look,
 * and Complete plays the completion animation.
 */
using Assets.Scripts.Common.View.Mediators;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using System;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp {
   internal class DailyChallengeDayMediator : MediatorWithView<DailyChallengeDayView> {
      /// <summary>
      /// Kept so ForceInComplete knows which pair of groups to toggle.
      /// </summary>
      private Boolean today;

      public virtual void Init(Collection<Money> dayReward, Int32 dayIndex, Boolean completed, Boolean today) {
         this.today = today;
         UpdateView(dayReward, dayIndex, completed, today);
      }

      protected virtual void UpdateView(Collection<Money> dayReward, Int32 dayIndex, Boolean completed, Boolean today) {
         // Only Coins rewards are counted; an empty reward collection shows "+0".
         Int32 coinsAmount = 0;
         foreach(Money reward in dayReward) {
            if(reward.Currency == CurrencyType.Coins) { coinsAmount += reward.Amount;}
         }

         // If we are on page beyond max available proper checks will take care of the situation.
         var totalText = String.Format("+{0}", coinsAmount);
         // dayIndex picks the icon in each state's list; lists with fewer than dayIndex + 1
         // entries are skipped rather than indexed. Icons are only switched on here.
         if(View.TodayIcons.Count > dayIndex) {
            View.TodayIcons[dayIndex].SetActive(true);
         }
         if(View.TodayDoneIcons.Count > dayIndex) {
            View.TodayDoneIcons[dayIndex].SetActive(true);
         }
         if(View.ComingIcons.Count > dayIndex) {
            View.ComingIcons[dayIndex].SetActive(true);
         }
         if(View.DoneIcons.Count > dayIndex) {
            View.DoneIcons[dayIndex].SetActive(true);
         }

         if(View.TodayCoinsText != null) {
            View.TodayCoinsText.text = totalText;
         }
         if(View.TodayDoneCoinsText != null) {
            View.TodayDoneCoinsText.text = totalText;
         }
         if(View.ComingCoinsText != null) {
            View.ComingCoinsText.text = totalText;
         }
         if(View.DoneCoinsText != null) {
            View.DoneCoinsText.text = totalText;
         }
         if(View.ComingLabelText != null) {
            // Token "1" gets the one-based day number, so dayIndex 0 shows 1.
            View.ComingLabelText.SetLocalTokenValue("1", (dayIndex + 1).ToString());
         }
         if(View.DoneLabelText != null) {
            View.DoneLabelText.SetLocalTokenValue("1", (dayIndex + 1).ToString());
         }
         // The four conditions cover every combination of today and completed, so only one group
         // is on: today and completed shows just TodayDoneGroup.
         if(View.TodayGroup != null) {
            View.TodayGroup.SetActive(today && !completed);
         }
         if(View.TodayDoneGroup != null) {
            View.TodayDoneGroup.SetActive(today && completed);
         }
         if(View.DoneGroup != null) {
            View.DoneGroup.SetActive(!today && completed);
         }
         if(View.ComingGroup != null) {
            View.ComingGroup.SetActive(!today && !completed);
         }
      }

      /// <summary>
      /// Changes only the group visibility; texts and icons keep what UpdateView set.
      /// </summary>
      public void ForceInComplete() {
         // Debug ignores the logic from above
         if(View.TodayDoneGroup != null && today) {
            View.TodayDoneGroup.SetActive(false);
         }
         if(View.TodayGroup != null && today) {
            View.TodayGroup.SetActive(true);
         }
         if(View.DoneGroup != null && !today) {
            View.DoneGroup.SetActive(false);
         }
         if(View.ComingGroup != null && !today) {
            View.ComingGroup.SetActive(true);
         }
      }

      public void Complete() {
         // TodayAnimator must be assigned, because unlike the groups it is not null-checked.
         View.TodayAnimator.SetTrigger("DayCompleted");
      }
   }
}
