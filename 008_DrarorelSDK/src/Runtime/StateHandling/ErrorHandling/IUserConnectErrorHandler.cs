using Drarorel.Net;
using Drarorel.SDK.Runtime.StateHandling;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Runtime.Services;

namespace Drarorel.SDK.Runtime.StateHandling.ErrorHandling {
    /// <summary>
    /// User connect error handler is responsible for reacting to user connect errors
    /// </summary>
    /// <seealso cref="Drarorel.SDK.Runtime.StateHandling.ErrorHandling.IRuntimeErrorHandler" />
    public interface IUserConnectErrorHandler : IRuntimeErrorHandler {
        /// <summary>
        /// Users the connect error state.
        /// </summary>
        /// <typeparam name="TUser">The type of the user.</typeparam>
        /// <param name="connectionStatus">The connection status.</param>
        /// <param name="args">The arguments.</param>
        /// <param name="connectionSetup">The connection setup.</param>
        /// <returns>Defines whether the error needs to be reported; true == handled; false == not handled</returns>
        bool UserConnectErrorState<TUser>(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, Drarorel.Data.ConnectionSetup connectionSetup) where TUser : UserModel, new();

        /// <summary>
        /// When error occurred trying to connect user. This method should handle all provided errors and if user cannot be connected, try again or throw new.
        /// </summary>
        /// <typeparam name="TUser">The type of the user.</typeparam>
        /// <param name="connectionStatus">The connection status.</param>
        /// <param name="args">The arguments.</param>
        /// <param name="connectionSetup">The connection setup.</param>
        void OnUserConnectError<TUser>(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, Drarorel.Data.ConnectionSetup connectionSetup) where TUser : UserModel, new();
    }
}
