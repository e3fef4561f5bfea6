namespace Drarorel.Multiplayer.Rooms {
	/// <summary>
	/// The reason a user left a room, stored in a byte.
	/// </summary>
	public enum RoomLeaveMode : byte {
		None = 0,
		User = 1,
		Disconnect = 2,
		Computer = 3,
		UserReseat = 4,
		/// <summary>
		/// The user left the room on their own (the game's name for User).
		/// </summary>
		Normal = User
	}
}
