/*
 * Event with no payload, so subscribers react to its type only.
 */
namespace Assets.Scripts.Pool.Events.FriendDialogs
{
    public class CanReceiveInvitesEvent : AbstractEvent
    {
    }
}
