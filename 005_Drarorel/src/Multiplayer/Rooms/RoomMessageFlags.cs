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
		Invite = 8,
		/// <summary>
		/// A reliable message is kept by the room (Persistent); an unreliable one is not (Temporary).
		/// SendOutOfOrder lets a message go while another send is in flight: a reliable one always
		/// goes, a temporary one is dropped then.
		/// </summary>
		None = Temporary,
		Reliable = Persistent,
		Unreliable = Temporary,
		SendOutOfOrder = Persistent
	}
}
