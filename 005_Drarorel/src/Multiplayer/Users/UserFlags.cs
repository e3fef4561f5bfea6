/*
 * Serializable long bit flags naming parts of a user, which callers can combine with bitwise OR.
 */
namespace Drarorel.Multiplayer.Users {
	using System;

	[Serializable]
	[Flags]
	public enum UserFlags : long {
		None = 0,
		User = 0x0000000000000001,
		Platform = 0x0000000000000002,
		Friends = 0x0000000000000004,
		BonusFree = 0x0000000000000008,
		Trophies = 0x0000000000000010,
		Products = 0x0000000000000020,
		UserProfile = 0x0000000000000040,
		UserPrivateProfile = 0x0000000000000080,
		GameUser = 0x0000000000000100,
		StatsDaily = 0x0000000000000200,
		StatsWeekly = 0x0000000000000400,
		StatsMonthly = 0x0000000000000800,
		StatsOverall = 0x0000000000001000,
		StatsLeague = 0x0000000000001FC0,
		/// <summary>
		/// All is 0x1FFF, the thirteen bits from User (0x1) through StatsOverall (0x1000); for
		/// example, User | Friends is 0x5.
		/// </summary>
		All = 0x0000000000001FFF,
	}
}
