/*
 * Declares lobby error codes and two lobby manager contracts. The base manager takes events and
 * resets, and the generic one adds join, rejoin and leave, typed by lobby state and lobby event
 * data.
 */
using Drarorel.Context;
using Drarorel.Principal;
using Drarorel.Runtime.Services;
using Drarorel.Collections;
using Drarorel.Multiplayer.Lobbies;
using Drarorel.Multiplayer.Lobbies.Services;
using Drarorel.Multiplayer.Lobbies.Events;

namespace Drarorel.Data.Lobby
{
    public enum LobbyError
    {
        None = 0,

        ManagerNotFound = 1,
        RequestInProgress = 2,

        /// <summary>
        /// The names the game reads: Ok is an accepted request, TooManyActiveLobbies a join refused
        /// because another one is still running.
        /// </summary>
        Ok = None,
        /// <summary>
        /// TooManyActiveLobbies shares value 2 with RequestInProgress, and Ok shares 0 with None,
        /// so a switch cannot have case labels for both names of a pair.
        /// </summary>
        TooManyActiveLobbies = RequestInProgress
    }

    public interface ILobbyManager : IContext
    {
        void OnEvent(IEventData eventData);

        void Reset();
    }

    public interface ILobbyManagerX<TLobbyState, TLobbyEventData> : ILobbyManager
        where TLobbyState : LobbyStateModel, new()
        where TLobbyEventData : LobbyEventData, new()
    {
        /// <summary>
        /// JoinNew returns a LobbyError at once and takes two separate result handlers of the same
        /// type.
        /// </summary>
        LobbyError JoinNew(string key, LobbyFlags mode, CustomTable props, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> handler, CompletionHandler<LobbyJoinResultWrap<TLobbyState, TLobbyEventData>> serviceCallHandler);

        void ReJoin(LobbyJoinResultWrap<TLobbyState, TLobbyEventData> wrap);

        /// <summary>
        /// Leave returns the same wrap type that ReJoin takes.
        /// </summary>
        LobbyJoinResultWrap<TLobbyState, TLobbyEventData> Leave();
    }

}
