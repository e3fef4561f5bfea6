using Drarorel.Collections;
using Drarorel.Multiplayer.Lobbies.Services;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using System;

namespace Drarorel.Multiplayer.Lobbies.Services
{
    /// <summary>
    /// Each call takes the lobby key together with a token identifier.
    /// </summary>
    public interface ILobbyService : IService, IPoolable, IDisposable
    {
        /// <summary>
        /// <para>Join to lobby.</para>
        /// </summary>
        /// <param name="key">Key string</param>
        /// <param name="tokenID">Token identifier.</param>
        /// <param name="mode">Join mode.</param>
        /// <param name="props">Addtional parameters.</param>
		/// <param name="completionHandler">Callback object.</param>
        /// <returns>Lobby state.</returns>
        T Join<T>(string key, string tokenID, LobbyFlags mode, CustomTable props, CompletionHandler<T> completionHandler = null) where T : LobbyStateModel, new();

        void Leave(string key, string tokenID, CompletionHandler<NullObject> completionHandler = null);
    }

    /// <summary>
    /// Join modes.
    /// </summary>
    [Flags]
    public enum LobbyFlags : byte
    {
        Undefined = 0,

        /// <summary>
        /// Create a room and send RoomInviteEvent.
        /// </summary>
        [Description("Create a room and send RoomInviteEvent.")]
        Public = 1,

        /// <summary>
        /// Only create room and after send a RoomInviteEvent. (Use for direct invite)
        /// </summary>
        [Description("Only create room and after send a RoomInviteEvent. (Use for direct invite)")]
        Private = 2,

        /// <summary>
        /// The description is empty for this flag.
        /// </summary>
        [Description("")]
        Spectator = 4,

        SpectatorRequired = 8,

        /// <summary>
        /// Send a RoomInviteEvent if found opponent. Request must contains a 'roomID'.
        /// </summary>
        [Description("Send a RoomInviteEvent if found opponent. Request must contains a 'roomID'.")]
        IamManager = 128,

        /// <summary>
        /// Join for a room on a dedicated (server-hosted) room.
        /// </summary>
        Dedicated = 16
    }

}
