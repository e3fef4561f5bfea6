/*
 * Controller event that wraps the lobby join result, typed over LobbyState and LobbyEventData, and
 * passes it to handlers unchanged.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Data.Lobby;
using Drarorel.Multiplayer.Lobbies;
using Drarorel.Multiplayer.Lobbies.Events;

namespace Assets.Scripts.Pool.Events.Platform.Room
{
    internal class LobbyJoinedServerEvent : AbstractControllerEvent
    {
        public LobbyJoinResultWrap<LobbyState, LobbyEventData> Data;

        public LobbyJoinedServerEvent(LobbyJoinResultWrap<LobbyState, LobbyEventData> data)
        {
            Data = data;
        }
    }
}
