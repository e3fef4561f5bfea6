/*
 * Byte-sized user error codes, starting at None = 0.
 */
namespace Drarorel.Multiplayer.Users {
	public enum UserErrorType : byte {
		None = 0,
		Error = 1,
		UserID = 2,
		UserGroup = 3,
		UserSessionID = 4,
		UserNotExists = 5,
		PermissionDenied = 6,
		ActivityID = 7,
		/// <summary>
		/// Values jump from 7 to 10 here and from 12 to 20 below, so 8, 9 and 13 to 19 have no
		/// name.
		/// </summary>
		ProductID = 10,
		UserGroupAlreadyExists = 11,
		UserPassword = 12,
		GPointsNotSupported = 20,
		UserHasNotGPoints = 21,
		UserActivityRank = 22,
		SizeOutOfLimit = 23,
		UnknownMethod = 24,
		ActionID = 25,
		ActionTokenAlreadyExists = 26,
		GCash = 27,
		GPoints = 28,
		UserIdentity = 29,
		Blocked = 30
	}
}
