namespace Assets.DrarorelPlugins.Social
{
    using System;

    /// <summary>
    /// Which parts of a <see cref="FriendsCollection{TUserFriend}"/> wait for a synchronization.
    /// </summary>
    [Flags]
    public enum FriendsCollectionStatus
    {
        None = 0,
        PlatformDirty = 1,
        ExternalDirty = 2
    }
}
