/*
 * Shows one daily challenge task: its progress or completed state, its localized description with
 * a goal token, and the icon chosen by its position. ForceInComplete and Complete let the pop-up
 * mediator show a task as unfinished and then animate it into completion.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.DailyChallenges;
using Drarorel.Multiplayer;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp
{
    class DailyChallengeTaskMediator : MediatorWithView<DailyChallengeTaskView>
    {
        public void Init(DailyChallengeTask task, int index)
        {
            View.CompletedGroup.SetActive(task.Completed);
            View.ProgressGroup.SetActive(!task.Completed);
            // A goal of zero hides the progress text.
            View.ProgressText.enabled = task.Goal != 0;
            string progressText = string.Format("{0}/{1}", task.Fulfillment, task.Goal);
            // Long progress falls back to the fulfillment alone. For example, "150/1000" has 8
            // characters and becomes "150".
            if (progressText.Length > 6)
                progressText = string.Format("{0}", task.Fulfillment);
            View.ProgressText.text = progressText;

            // The text receives a localization key path built from the task key.
            View.DescriptionText.text = "DailyChallenges/Tasks/" + task.Key;
            View.DescriptionText.SetLocalTokenValue("goal", task.Goal.ToString());

		    // An index with no matching icon simply shows no icon.
		    if (index < View.IconObjects.Count && index >= 0)
		        View.IconObjects[index].SetActive(true);
        }

        public void ForceInComplete()
        {
            View.CompletedGroup.SetActive(false);
            View.ProgressGroup.SetActive(true);
        }

        public void Complete()
        {
            View.CompletedGroup.SetActive(true);
            View.Animator.SetTrigger("TaskCompleted");
        }
    }
}
