namespace Assets.Scripts.Common.View
{
    /// <summary>
    /// A notification that NotificationManager shows, hides and hears closing, with the data it
    /// shows.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Raised with the notification's type when it has closed.
        /// </summary>
        event System.Action<int> OnClose;

        NotificationData Data { get; set; }

        void Show();

        void Hide(bool force = false);
    }

    /// <summary>
    /// Holder for a notification that can be passed around and filled in later.
    /// </summary>
    public class NContainer
    {
        public INotification Value;
    }
}
