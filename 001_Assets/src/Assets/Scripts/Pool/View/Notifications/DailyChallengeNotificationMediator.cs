/*
 * Shows a daily-challenge completion notification. On init it reads the task index from its data
 * and turns on the matching icon in the attached view. On opening it activates the UI, plays the
 * TaskCompleted animation and schedules its own hide after 3.5 seconds.
 */
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.Notifications
{
    internal class DailyChallengeNotificationMediator : PoolNotificationBaseMediator
    {
        private DailyChallengeNotificationView view;
        private DailyChallengeNotificationData data;

        protected override void OnInit()
        {
            data = (DailyChallengeNotificationData) Data;
            view = UI.GetComponent<DailyChallengeNotificationView>();

            // Without the view component, init stops here, so base.OnInit is skipped and view
            // stays null for PlayAnimation.
            if (view == null)
            {
                return;
            }

            // Only an index below the icon count is used; for example, TaskId 4 with three icons
            // activates none.
            if (data.TaskId < view.ChallengeTaskIcons.Count)
            {
                view.ChallengeTaskIcons[data.TaskId].SetActive(true);
            }

            base.OnInit();
        }

        public override void PlayAnimation(bool ToOpen)
        {
            if (ToOpen)
            {
                StartCoroutine(HideAfter(3.5f, false));
                UI.SetActive(true);
                view.ChallengeNotificationAnimator.SetTrigger("TaskCompleted");
            }
            else
            {
                Hide(true);
            }
        }
    }

    public class DailyChallengeNotificationData : PoolNotificationData
    {
        public string TaskKey;
        public int TaskId;

        public DailyChallengeNotificationData() : base(PoolNotifications.Type.DailyTask) {}
    }

    internal class DailyChallengeNotificationView : Assets.Scripts.Common.View.Mediators.View
    {
        public Animator ChallengeNotificationAnimator;
        public LocalizableText ChallengeTaskText;
        public System.Collections.Generic.List<GameObject> ChallengeTaskIcons;
    }
}
