namespace Assets.Scripts.Common.View
{
    /// <summary>
    /// Marker interface with no members.
    /// </summary>
    public interface INotification
    {
    }

    /// <summary>
    /// Holder for a notification that can be passed around and filled in later.
    /// </summary>
    public class NContainer
    {
        public INotification Value;
    }
}
