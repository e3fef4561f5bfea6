/*
 * Maps a notification's integer Type to the mediator class that displays it, asks Pool.UI to show
 * that mediator, and then gives the mediator the data.
 */
#region

using Assets.Scripts.Common.View;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.View.Notifications;

#endregion

public class PoolNotificationFactory : INotificationFactory
{
    public INotification GetNotificatiovationBy(NotificationData data)
    {
        INotification notification = null;
        // A type with no case leaves notification null, so the method returns null and assigns no
        // data.
        switch (data.Type)
        {
            case (int) PoolNotifications.Type.MatchOnBoarding:
                notification = Pool.UI.ShowNotification<MatchOnboardingMediator>();
                break;
            case (int) PoolNotifications.Type.Match:
                notification = Pool.UI.ShowNotification<MatchNotificationMediator>();
                break;
            case (int) PoolNotifications.Type.MatchCentered:
                notification = Pool.UI.ShowNotification<MatchXPNotificationMediator>();
                break;
            case (int) PoolNotifications.Type.MatchUser:
                notification = Pool.UI.ShowNotification<UserNotificationMediator>();
                break;
            case (int) PoolNotifications.Type.MatchGlobal:
                notification = Pool.UI.ShowNotification<FoulNotificationMediator>();
                break;
            case (int) PoolNotifications.Type.AddCurrency:
                notification = Pool.UI.ShowNotification<CurrencyNotificationMediator>();
                break;
            case (int) PoolNotifications.Type.DailyTask:
                notification = Pool.UI.ShowNotification<DailyChallengeNotificationMediator>();
                break;
            case (int) PoolNotifications.Type.MatchDailyTask:
                notification = Pool.UI.ShowNotification<DailyChallengeNotificationInGameMediator>();
                break;
        }

        if (notification != null)
        {
            notification.Data = data;
        }
        return notification;
    }
}
