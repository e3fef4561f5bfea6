using Drarorel.Multiplayer.Products;

/// <summary>
///     Dispatched when an avatar is added to the player's wardrobe.
/// </summary>
public class AvatarAddedEvent : AbstractEvent
{
    /// <summary>
    /// The avatar just added to the wardrobe.
    /// </summary>
    public Avatar NewAvatar;

    public AvatarAddedEvent(Avatar avatar)
    {
        NewAvatar = avatar;
    }
}
