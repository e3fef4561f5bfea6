namespace Drarorel.Multiplayer.Rooms {
	using System;
	/// <summary>
	/// The base room events every room manager registers, by their RoomMessageType codes.
	/// </summary>
	[Serializable]
	public enum RoomEventType : short {
		Connect = RoomMessageType.CONNECT,
		Disconnect = RoomMessageType.DISCONNECT,
		/// <summary>
		/// Invites arrive under the deprecated code.
		/// </summary>
		Invite = RoomMessageType.DEPRECATED,
		Text = RoomMessageType.TEXT,
		/// <summary>
		/// A tag change is a change of the user's role.
		/// </summary>
		Tag = RoomMessageType.USER_ROLE_CHANGED
	}
}
