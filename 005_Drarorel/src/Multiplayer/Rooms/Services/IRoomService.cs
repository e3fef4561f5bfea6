/*
 * Room service: ping, connect with a required role, disconnect, save a match, send a room message
 * together with product changes, fetch messages from a message ID, and send a report.
 */
namespace Drarorel.Multiplayer.Rooms.Services {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Rooms;
	using Drarorel.Multiplayer.Rooms.Events;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Multiplayer.Users.Events;
	using Drarorel.Results;
	using Drarorel.Runtime.Services;
	
	public interface IRoomService : IService	{
		StringResult Ping(string value, CompletionHandler<StringResult> completionHandler = null);

		/// <summary>
		/// Connect is the only call here whose completion handler has no default, so callers must
		/// always pass one; T must derive from RoomModel.
		/// </summary>
		T Connect<T>(CustomTable properties, RoomUserRole requiredRole, CompletionHandler<T> completionHandler) where T : RoomModel, new();
		void Disconnect(CustomTable props, CompletionHandler<NullObject> completionHandler = null);

		StringResult Save(string matchID, CustomTable props, CompletionHandler<StringResult> completionHandler = null);
		void Send(RoomMessage message, Collection<UserProductChange> changes, CompletionHandler<NullObject> completionHandler = null);
		Collection<RoomMessage> GetMessages(int fromMessageID, CompletionHandler<Collection<RoomMessage>> completionHandler = null);

		void SendReport(string type, string message, CompletionHandler<NullObject> completionHandler = null);
	}
}
