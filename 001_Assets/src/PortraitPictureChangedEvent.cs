/// <summary>
///     Dispatched in case of user avatar is changed.
/// </summary>
public class PortraitPictureChangedEvent : AbstractEvent
{
    /// <summary>
    /// There is no constructor; the sender sets the URL directly.
    /// </summary>
    public string Url;
}
