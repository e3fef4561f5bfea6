/*
 * Internal contract to parse a room event's data and perform a room message.
 */
namespace Drarorel.Multiplayer.Rooms.Runtime {
	using Drarorel.Serialization;

	interface IEventDataContext {
		object Parse(Parser parser);
		void Perform(RoomMessage e);
	}
}
