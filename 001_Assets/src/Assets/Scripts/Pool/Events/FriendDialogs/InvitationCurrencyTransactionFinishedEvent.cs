/*
 * Event that reports whether an invitation currency transaction succeeded, as a single boolean.
 */
namespace Assets.Scripts.Pool.Events.FriendDialogs
{
	class InvitationCurrencyTransactionFinishedEvent : AbstractEvent
	{
		public bool IsTransactionSuccessful;

		public InvitationCurrencyTransactionFinishedEvent(bool isTransactionSuccessful)
		{
			IsTransactionSuccessful = isTransactionSuccessful;
		}
	}
}
