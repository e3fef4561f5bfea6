/*
 * Delivery status of a notification, from None through token errors.
 */
namespace Drarorel.Multiplayer.Users.Events {
	public enum NotificationStatusType {
		None,
		Delivered,
		Failed,
		InvalidToken,
		NotFoundToken
	}
}
