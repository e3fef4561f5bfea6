/*
 * Byte-sized error codes for changing a room user's role; None is 0.
 */
namespace Drarorel.Multiplayer.Rooms {
	public enum ChangeRoleErrorType : byte	{
		None = 0,
		NotExists = 1,
		NotContainsUser = 2,
		PermissionDenied = 3,
		ManagerCannotChanged = 4,
		UserID = 5
	}
}
