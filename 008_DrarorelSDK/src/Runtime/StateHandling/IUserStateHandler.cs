using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Providers.Models;

using Drarorel.Principal;
using Drarorel.Runtime.Services;


namespace Drarorel.SDK.Runtime.StateHandling {
    /// <seealso cref="Drarorel.SDK.Runtime.StateHandling.IRuntimeStateHandler" />
    public interface IUserStateHandler : IRuntimeStateHandler {
        /// <summary>
        /// Triggers when some user connected.
        /// </summary>
        /// <param name="connectionSetup">The connection setup.</param>
        void OnUserConnected(Drarorel.Data.ConnectionSetup connectionSetup);

        /// <summary>
        /// Called when the session released.
        /// </summary>
        /// <param name="type">The type.</param>
        void OnSessionReleased(SessionReleasedMode type);
    }
}
