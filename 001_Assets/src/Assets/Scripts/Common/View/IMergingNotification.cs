namespace Assets.Scripts.Common.View
{
    /// <summary>
    /// A notification that stays open and takes the next queued data of its type instead of
    /// closing; ShowNext(null) tells it that nothing more is queued.
    /// </summary>
    public interface IMergingNotification
    {
        bool IsClosing();
        void ShowNext(NotificationData data);
    }
}
