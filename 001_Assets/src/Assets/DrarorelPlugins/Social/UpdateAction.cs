namespace Assets.DrarorelPlugins.Social
{
    /// <summary>
    /// How <see cref="FriendsCollection{TUserFriend}"/> takes in a friends list from the server:
    /// Set replaces the list, Merge adds and replaces by user id.
    /// </summary>
    public enum UpdateAction
    {
        Set,
        Merge
    }
}
