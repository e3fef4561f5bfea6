/*
 * Internal contract to parse notification event data and perform a notification.
 */
namespace Drarorel.Multiplayer.Rooms.Runtime {
	using Drarorel.Multiplayer.Users.Events;
	using Drarorel.Serialization;

	interface INotificationEventDataContext {
		object Parse(Parser parser);
		void Perform(NotificationEventData e);
	}
}
