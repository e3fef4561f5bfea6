/*
 * Event with no payload, so subscribers react to its type alone.
 */
namespace Assets.Scripts.Pool.Events.FriendDialogs
{
	class RejectInviteButtonPressed : AbstractEvent
	{

	}
}
