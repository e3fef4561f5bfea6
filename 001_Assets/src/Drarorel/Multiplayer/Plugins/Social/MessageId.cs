namespace Drarorel.Multiplayer.Plugins.Social
{
    /// <summary>
    /// Identifiers of the messages the social plugin sends between players; the receiving side
    /// handles the same numbers (SocialPluginBase: 450 and 451 as notifications, 452 as a request).
    /// </summary>
    internal enum MessageId : short
    {
        InviteToken = 450,
        InviteCancelToken = 451,
        InviteResponseToken = 452
    }
}
