namespace Drarorel.Multiplayer.Users {
	using System;
	
	[Serializable]
	public enum UserStatus : byte {
		Unknown = 0,
		Offline = 1,
		Away = 2,
		Online = 3,
		Activity = 4,
		Busy = 5,
		/// <summary>
		/// Friend-list states of the social plugin: the friend joined the game, or was invited.
		/// </summary>
		Joined = 6,
		Invited = 7,

		// Other names the game uses for the states above.
		Visible = Online,
		Disconnected = Offline,
		InGame = Activity,
		InMatch = Activity
	}
}
