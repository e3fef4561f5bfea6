/*
 * Room event consumer that receives a connect event with its time and room ID, typed by the room
 * user class.
 */
namespace Drarorel.Rooms {
	using System;
	using Drarorel.Multiplayer.Rooms.Events;
	using Drarorel.Multiplayer.Users;

	public interface IRoomEventConsumer<TRoomUser> where TRoomUser : Drarorel.Multiplayer.Users.User, new() {
		void RoomMessage_Connect(DateTime dateTime, Identifier roomID, ConnectEventData<TRoomUser> connectEventData);
	}
}
