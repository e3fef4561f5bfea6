/*
 * Registry of notification event data types keyed by a short type ID, like IEventDataLocator. Its
 * optional handler receives the notification event state and the parsed data instead of the time
 * and room identifier.
 */
namespace Drarorel.Multiplayer.Rooms.Runtime {
	using Drarorel.Multiplayer.Runtime.Events.Notifications;
	using Drarorel.Multiplayer.Users.Events;
	using Drarorel.Serialization;

	public interface INotificationEventDataLocator : Drarorel.Runtime.Models.IContainer {
		void Register<T>(short typeID, System.Action<NotificationEventState, T> performHandler = null) where T : class, ISerializable, new();
		bool Contains(short typeID);

		object Parse(short typeID, Parser parser);
		void Perform(NotificationEventData e);
	}
}
