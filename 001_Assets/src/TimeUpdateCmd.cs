/*
 * Advances the turn timer on each run while no shot is in progress, and raises a low-time
 * notification when the turn passes five sixths of MaxTurnTime.
 */
using Assets.Scripts.Pool;
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Localization;
using Drarorel.SDK.Providers;
using UnityEngine;

class TimeUpdateCmd : AbstractCommand
{

    public bool shotStarted;
    public TimeUpdateCmd(bool shotStarted)
    {
        this.shotStarted = shotStarted;
    }

    protected override void Execute()
    {
        if (!shotStarted)
        {
            if (Pool.Model.Match == null)
                return;

            var ratio = Pool.Model.TurnModel.TurnTime / Pool.Defs.Settings.MaxTurnTime;
            // Requires the new ratio above 5/6 while the model's TurnTimeRatio is still below it;
            // this check runs before UpdateTime adds Time.deltaTime.
            if (ratio > 5.0f / 6.0f && Pool.Model.TurnModel.TurnTimeRatio < 5.0f / 6.0f)
            {
                Pool.Notifications.Show(new HeaderNotificationData(PoolNotifications.Type.MatchGlobal)
                {
                    Header = ProviderContainer.GetText().GetText("Notifications/Match/Warning"),
                    Text = ProviderContainer.GetText().GetText("Notifications/Match/LowTime")
                });
            }

            Pool.Model.TurnModel.UpdateTime(Time.deltaTime);

        }
    }
}
