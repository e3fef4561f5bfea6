/*
 * Registry of room event data types keyed by a short type ID. A type is registered with an
 * optional handler, and the registry can check, parse and perform.
 */
namespace Drarorel.Multiplayer.Rooms.Runtime {
	using Drarorel.Serialization;

	public interface IEventDataLocator: Drarorel.Runtime.Models.IContainer {
		void Register<T>(short typeID, System.Action<System.DateTime, Identifier, T> performHandler = null) where T : class, ISerializable, new();

		bool Contains(short typeID);

		object Parse(short typeID, Parser parser);

		void Perform(RoomMessage e);
	}
}
