
/*
 * Payload-free event whose type alone signals refusing the quick package offer.
 */
namespace Assets.Scripts.Pool.Events.FriendDialogs
{
    internal class RefuseQuickPackageButtonPressedEvent : AbstractEvent
    {
    }
}
