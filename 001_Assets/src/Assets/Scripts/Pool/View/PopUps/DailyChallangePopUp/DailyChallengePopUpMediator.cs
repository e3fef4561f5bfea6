/*
 * Drives the daily challenge pop-up. On init it builds one task mediator per challenge task and
 * one day mediator per shown day, fills in today's and tomorrow's rewards, and refreshes a
 * countdown every tenth frame. When a DailyChallengeResultEvent arrives, it rebuilds the whole
 * view from the event's challenge. It then plays staggered completion steps through
 * DelayedActions, keeping each coroutine handle. DoDestroy removes the event listener and the
 * frame action and kills the stored coroutines.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.DailyChallange;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Utils.Time;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.DailyChallenges;
using Drarorel.Multiplayer;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp
{
    class DailyChallengePopUpMediator : MediatorWithView<DailyChallengePopUpView>
    {
        private List<DailyChallengeTaskMediator> taskMediators;
        private List<DailyChallengeDayMediator> dayMediators;
        /// <summary>
        /// Handles returned by DelayedActions.WaitFor; DoDestroy kills each one so no queued step
        /// runs after the pop-up is gone.
        /// </summary>
        private List<Coroutine> completeCoroutines;

        /// <summary>
        /// Seconds between consecutive completion steps in HandleChallengeResult.
        /// </summary>
        [SerializeField]
        private float CompleteAnimDelay = 1.1f;
        /// <summary>
        /// Passed as the duration of the coin transfer, and also added to the wait before the final
        /// reveal step.
        /// </summary>
        [SerializeField]
        private float CurrencyAnimDelay = 1.4f;
        /// <summary>
        /// Target of the countdown; taken from the model in OnInit and replaced by every result
        /// event.
        /// </summary>
        private DateTime nextStart;

		protected override void OnInit()
		{
		    Pool.Observer.FireEvent(new CameraChangePositionEvent("Default"));

            // The lists must exist before UpdateChallengeView, which iterates and clears them.
            completeCoroutines = new List<Coroutine>();
		    taskMediators = new List<DailyChallengeTaskMediator>();
		    dayMediators = new List<DailyChallengeDayMediator>();

		    Pool.Observer.AddListener<DailyChallengeResultEvent>(HandleChallengeResult);
            UpdateChallengeView(Pool.Model.DailyChallenge);

		    nextStart = Pool.Model.DailyChallenge.NextStart;
            // Called once right away so the timer text is filled before the first tenth-frame
            // tick.
            UpdateTimer();
		    Pool.Controller.FrameUpdateController.EveryNthFrame(10, UpdateTimer);

            AttachButtonListener(View.BackButton.gameObject, () =>
            {
                Pool.Observer.FireEvent(new BackButtonPressedEvent());
            });
        }

		protected override void DoDestroy()
		{
			base.DoDestroy();

			Pool.Observer.RemoveListener<DailyChallengeResultEvent>(HandleChallengeResult);
			Pool.Controller.FrameUpdateController.RemoveFrameAction(UpdateTimer);

            foreach (var coroutine in completeCoroutines)
		    {
		        Drarorel.ClientSDK.Core.SingletonMono<Drarorel.ClientSDK.Core.CoroutineManager>.Instance.KillCoroutine(coroutine);
		    }
		}

        /// <summary>
        /// Destroys any previous task and day mediators before creating new ones, so it can be
        /// called again for each result event.
        /// </summary>
        private void UpdateChallengeView(DailyChallengeProgress challenge)
		{
		    for (int i = 0; i < taskMediators.Count; i++)
		    {
		        taskMediators[i].Destroy();
		    }
		    taskMediators.Clear();

		    for (int i = 0; i < dayMediators.Count; i++)
		    {
		        dayMediators[i].Destroy();
		    }
		    dayMediators.Clear();

            for (int i = 0; i < challenge.Tasks.Count; i++)
            {
                var taskMed = Pool.UI.CreateCustomView<DailyChallengeTaskMediator>(View.TasksGroup, "UI/PopUps/DailyChallengePopUp", false);
                taskMed.Init(challenge.Tasks[i], i);
                taskMediators.Add(taskMed);
                // Tasks are shown disabled once the whole day's challenge is completed.
                taskMed.SetEnable(!challenge.Completed);
            }

            // The last entry of Week.Days gets no mediator. For example, with 8 days only indices
            // 0 to 6 are built.
            var daysCount = challenge.Week.Days.Count - 1;
            var currentDay = challenge.Week.CurrentDay;
		    // Index of the last day that is built, e.g. 6 for 8 days; that one uses the extra-day
		    // mediator.
		    var lastNormalDay = (short)(challenge.Week.Days.Count - 2);

		    for (int i = 0; i < daysCount; i++)
		    {
                bool isCurrent = i == currentDay;
                // Earlier days count as complete, and the current day counts only when the
                // challenge is completed.
                bool isComplete = i < currentDay || (isCurrent && challenge.Completed);

		        DailyChallengeDayMediator dayMed;
		        if (i == lastNormalDay)
		        {
		            dayMed = Pool.UI.CreateCustomView<DailyChallengeDayExtraMediator>(View.DaysGroup, "UI/PopUps/DailyChallengePopUp", false);
		        }
                else
		        {
		            dayMed = Pool.UI.CreateCustomView<DailyChallengeDayMediator>(View.DaysGroup, "UI/PopUps/DailyChallengePopUp", false);
                }
                dayMed.Init(challenge.Week.Days[i], i, isComplete, isCurrent);
		        dayMediators.Add(dayMed);
		    }
            
            var todayReward = challenge.CurrentDayReward(CurrencyType.Coins).Amount;
		    var starTodayReward = challenge.CurrentDayReward(CurrencyType.StarPoints).Amount;
		    View.RewardTodayGroup.SetActive(!challenge.Completed);
		    // RewardTodayIcons is indexed by the current day, so it needs at least currentDay + 1
		    // entries.
		    View.RewardTodayIcons[currentDay].SetActive(!challenge.Completed);
            View.RewardTodayCoinsText.text = string.Format("+ {0}", todayReward);
		    View.RewardTodayStarText.text = string.Format("+ {0}", starTodayReward);
		    View.RewardTodayStarText.gameObject.SetActive(starTodayReward > 0);

            var nextReward = challenge.NextDayReward(CurrencyType.Coins).Amount;
		    var starNextReward = challenge.NextDayReward(CurrencyType.StarPoints).Amount;
		    View.EndsInText.gameObject.SetActive(!challenge.Completed);
		    View.FinishedGroup.SetActive(challenge.Completed);
		    View.RewardTomorrowGroup.SetActive(challenge.Completed);
		    // Wraps around. With 7 icons and currentDay 6, the icon at index 0 is activated.
		    View.RewardTomorrowIcons[(currentDay+1)%View.RewardTomorrowIcons.Count].SetActive(true);
            View.RewardTomorrowCoinsText.text = string.Format("+ {0}", nextReward);
		    View.RewardTomorrowStarText.text = string.Format("+ {0}", starNextReward);
		    View.RewardTomorrowStarText.gameObject.SetActive(starNextReward > 0);
        }

		private void UpdateTimer()
		{
		    TimeSpan timer = TimeUtil.RemainingTime(nextStart);
		    // The same formatted remaining time goes into the localized "timer" token and the
		    // plain Timer text.
		    View.EndsInText.SetLocalTokenValue("timer", FormatingUtils.FormatTimespan(timer));
		    View.Timer.text = FormatingUtils.FormatTimespan(timer);
        }

		private void HandleChallengeResult(DailyChallengeResultEvent e)
		{
		    nextStart = e.Challenge.NextStart;

            UpdateChallengeView(e.Challenge);
            // Read after the rebuild, from the event's week.
            var dayRewarded = e.Challenge.Week.CurrentDay;

		    // The view is forced into its in-progress state even when the challenge is completed,
		    // so the final delayed step can reveal the finished state.
		    View.FinishedGroup.SetActive(false);
		    View.RewardTomorrowGroup.SetActive(false);
		    View.RewardTodayGroup.SetActive(true);
		    View.EndsInText.gameObject.SetActive(true);

            View.RewardTodayIcons[dayRewarded].SetActive(true);
            View.BackButton.interactable = true;

            // Each completed task starts CompleteAnimDelay later than the previous one. With three
            // completed tasks and 1.1 s, they play at 0, 1.1 and 2.2 s, and delay ends at 3.3.
            float delay = 0;
            for (int i = 0; i < taskMediators.Count; i++)
		    {
		        taskMediators[i].SetEnable(true);
            }

            foreach (var index in e.CompletedTasks)
		    {
                // The task is shown unfinished first, so the delayed Complete call animates it
                // into the done state.
                taskMediators[index].ForceInComplete();
                completeCoroutines.Add(DelayedActions.WaitFor(delay, () =>
                {
                    Pool.Sfx.PlaySoundOnCam(SfxType.AfterMatch.StarAppears.Effect(index), 1f, false);
                    taskMediators[index].Complete();
		        }));
		        delay += CompleteAnimDelay;
		    }

		    // If only some tasks finished, the sequence ends after the task animations and the
		    // back button stays usable.
		    if (!e.Challenge.Completed)
		        return;

		    // The back button stays disabled during the day-reward sequence and is re-enabled by
		    // the last step.
		    View.BackButton.interactable = false;
            DailyChallengeDayMediator currentDayMed = dayMediators[dayRewarded];
		    currentDayMed.ForceInComplete();
            // Continuing the example, this day completes at 3.3 s.
            completeCoroutines.Add(DelayedActions.WaitFor(delay, () =>
            {
                Pool.Sfx.PlaySoundOnCam(SfxType.AfterMatch.WinPvE);
                currentDayMed.Complete();
            }));
		    delay += CompleteAnimDelay;

            // Coins are transferred from the day's on-screen position at 4.4 s.
            completeCoroutines.Add(DelayedActions.WaitFor(delay, ()=>
            {
                Pool.Observer.FireEvent(new TransferMoneyEvent(e.Challenge.CurrentDayReward(CurrencyType.Coins), currentDayMed.UI.transform.position, CurrencyAnimDelay, null, null));
            }));
            // The final reveal waits for the currency animation plus one more step: 4.4 + 1.4 +
            // 1.1 = 6.9 s.
            delay += CurrencyAnimDelay + CompleteAnimDelay;

            completeCoroutines.Add(DelayedActions.WaitFor(delay, () =>
            {
                View.FinishedGroup.SetActive(true);
                View.RewardTomorrowGroup.SetActive(true);
                View.Animator.SetTrigger("ChallengeCompleted");
                Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.ScoreMessageAppears);
                View.BackButton.interactable = true;
            }));
        }

    }
}
