using Drarorel.Net;

namespace Drarorel.SDK.Runtime.StateHandling {
	/// <summary>
	/// Connectivity state handler for handling <see cref="ConnectionStatus" /> changes.
	/// </summary>
	/// <seealso cref="Drarorel.SDK.Runtime.StateHandling.IRuntimeStateHandler" />
	public interface IConnectivityStateHandler : IRuntimeStateHandler {
		/// <summary>
		/// Called when runtime <see cref="ConnectionStatus"/> changes state. 
		/// </summary>
		/// <param name="oldStatus">The state of status before last determination.</param>
		/// <param name="newStatus">The newest state of status.</param>
		void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus);
	}
}
