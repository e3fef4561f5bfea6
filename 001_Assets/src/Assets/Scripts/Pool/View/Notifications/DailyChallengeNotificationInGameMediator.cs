/*
 * In-game variants of the daily challenge notification mediator and data; the data replaces the
 * base Type with 5 after the base constructor.
 */
namespace Assets.Scripts.Pool.View.Notifications
{
    internal class DailyChallengeNotificationInGameMediator : DailyChallengeNotificationMediator
    {
        public DailyChallengeNotificationInGameMediator()
        {
        }
    }

    public class DailyChallengeNotificationInGameData : DailyChallengeNotificationData
    {
        public DailyChallengeNotificationInGameData()
        {
            Type = 5;
        }
    }
}
