namespace Drarorel.Multiplayer.Users {
	/// <summary>
	/// Stored in a byte. The value 5 is skipped: Facebook is 6, Apple is 7 and Google is 8.
	/// </summary>
	public enum NetworkType : byte {
		Unknown = 0,
		Guest,
		PowerGuest,
		Email,
		Custom,
		Facebook = 6,
		Apple, Google,
		/// <summary>
		/// An account of the game's own (device) network, which is never force-linked.
		/// </summary>
		Internal = 9,
		None = Unknown,
		Device = Internal,
		FacebookAuth = Facebook,
		FACEBOOK = Facebook,
		GooglePlus = Google
	}
}
