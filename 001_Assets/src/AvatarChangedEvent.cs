using Drarorel.Multiplayer.Users;

/// <summary>
///     Dispatched when the active avatar is changed.
/// </summary>
public class AvatarChangedEvent : AbstractEvent
{
    /// <summary>
    /// There is no constructor; the sender must set both fields.
    /// </summary>
    public PoolAvatar OldAvatar;
    public PoolAvatar NewAvatar;
}
