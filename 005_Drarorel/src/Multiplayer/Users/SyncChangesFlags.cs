/*
 * Flags choosing what to sync; only friend sync is defined.
 */
namespace Drarorel.Multiplayer.Users {
	using System;

	[Flags]
	public enum SyncChangesFlags {
		None = 0,
		SyncFriends = 1,
	}
}
