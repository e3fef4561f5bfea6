/*
 * Callback reporting a response code and message; Success is 0.
 */
namespace Drarorel.Multiplayer.Providers.Models {
	public delegate void OnResult(ResponseCode code, string message);

	public enum ResponseCode {
		Success,
		Failed,
		Cancelled
	}
}
