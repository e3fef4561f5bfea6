namespace Drarorel.Multiplayer.Rooms {
	using System;
	/// <summary>
	/// Room role stored in a byte. The values start at 1, so 0 names no role.
	/// </summary>
	[Serializable]
	public enum RoomUserRole : byte {
		Spectator = 1,
		Player = 2,
		Manager = 3,
		Computer = 4,
		/// <summary>
		/// A player joining normally plays; Disconnecter is the role of a user who left.
		/// </summary>
		Normal = Player,
		Disconnecter = 5
	}
}
