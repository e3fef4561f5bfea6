namespace Drarorel.Multiplayer.Users {
	using System;
	
	[Serializable]
	public enum UserStatus : byte {
		Unknown = 0,
		Offline = 1,
		Away = 2,
		Online = 3,
		Activity = 4
	}
}
