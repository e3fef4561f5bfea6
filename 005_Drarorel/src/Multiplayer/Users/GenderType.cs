/*
 * Byte-sized gender; Male and Female follow Unknown as 1 and 2.
 */
namespace Drarorel.Multiplayer.Users {
	public enum GenderType : byte {
		Unknown = 0,
		Male,
		Female
	}
}
