/*
 * Byte-sized room user presence; Disconnected equals Offline (1).
 */
namespace Drarorel.Multiplayer.Rooms {
	using System;
	[Serializable]
	public enum RoomUserStatus : byte {
		None = 0,
		Offline = 1,
		Online = 2,
		Disconnected = Offline
	}
}
