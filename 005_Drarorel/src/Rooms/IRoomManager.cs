/*
 * Room manager context: tracks the current room ID, sends room messages with product changes, and
 * disconnects, resets and reconnects. It also receives events with no registered type, together
 * with their type number. IRoomManagerX adds the typed current room and a connect call taking a
 * room ID, server descriptor, properties and required role.
 */
namespace Drarorel.Rooms {
	using System;
	using Drarorel.Collections;
	using Drarorel.Context;
	using Drarorel.Multiplayer.Rooms;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Principal;
	using Drarorel.Runtime.Services;
	using Drarorel.Serialization;

	public interface IRoomManager : IContext {
		Identifier CurrentRoomID { get; }
		void OnRoomIdChanged();

		void Send(RoomMessage message, Collection<UserProductChange> changes, CompletionHandler<NullObject> completionHandler = null);
		
		void Disconnect(CustomTable properties, CompletionHandler<NullObject> handler);
		void OnUnregisteredEvent(DateTime dateTime, ISerializable unknown, short type);

		void Reset();
		void Reconnect();
	}

	public interface IRoomManagerX<TRoom, TRoomUser> : IRoomManager, IContext
		where TRoom : RoomModelT<TRoomUser>, new()
		where TRoomUser : Drarorel.Multiplayer.Users.User, new() {
		TRoom CurrentRoom { get; }

		void Connect(Identifier roomID, ServerDescriptor server, CustomTable properties, RoomUserRole requiredRole, CompletionHandler<TRoom> handler);
	}
}
