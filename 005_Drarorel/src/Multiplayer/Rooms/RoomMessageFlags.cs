namespace Drarorel.Multiplayer.Rooms {
	using System;
	/// <summary>
	/// Flags stored in a byte. Temporary is 0, so it means no flag is set.
	/// </summary>
	[Serializable]
	[Flags]
	public enum RoomMessageFlags : byte {
		Temporary = 0,
		Persistent = 1,
		RestorePoint = 2,
		ReplayStep = 4,
		Invite = 8
	}
}
