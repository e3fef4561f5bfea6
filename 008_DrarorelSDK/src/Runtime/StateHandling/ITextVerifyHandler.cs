namespace Drarorel.SDK.Runtime.StateHandling {
	/// <summary>
	/// Text verify handler.
	/// </summary>
	/// <seealso cref="Drarorel.SDK.Runtime.StateHandling.IRuntimeStateHandler" />
	public interface ITextVerifyHandler : IRuntimeStateHandler {
		/// <summary>
		/// Determines whether this text is valid.
		/// </summary>
		/// <param name="languageCode">The language code.</param>
		/// <returns>
		///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
		/// </returns>
		bool IsValid(string languageCode);
	}
}
