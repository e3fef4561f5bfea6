/*
 * Byte-sized error codes returned by room operations, starting at None = 0.
 */
namespace Drarorel.Multiplayer.Rooms {
	public enum RoomErrorType : byte {
		None = 0,
		Error = 1,
		ServerNotAvailable = 2,
		RoomID = 3,
		ToUserID = 4,
		RoomNotExists = 5,
		UserNotContains = 6,
		UserNotManager = 7,
		PermissionDenied = 7,
		OutOfLimits = 8,
		ActivityID = 9,
		ManagerCannotChanged = 10,
		ChannelRoomID = 11,
		PluginTokenID = 12,
		PluginNotExists = 13,
		/// <summary>
		/// Numbering jumps from 13 to 20 here; the match and table errors run from 20 to 30.
		/// </summary>
		MatchNotExists = 20,
		MatchNameIsNullOrEmpty = 21,
		PreviousMatchNotFinished = 22,
		UnableJoinTable = 23,

		UnableMoveUser = 24,
		ErrorJoinTable = 25,
		RoomFull = 26,
		UserAlreadyContains = 27,
		DataIsInvalid = 28,
		UserAlreadyLeft = 29,
		UserSessionIsInvalid = 30
	}
}
