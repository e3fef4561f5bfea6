/*
 * Result of joining a lobby; it wraps a LobbyStateModel on top of the base Result fields, with
 * GameErrorType as the error type.
 */
using System;
using Drarorel.Multiplayer.Games;
using Drarorel.Results;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Lobbies.Results
{
    [Serializable]
    public class LobbyJoinResult : Result<LobbyJoinResult, GameErrorType>
    {
        private LobbyStateModel state;
        
        public LobbyJoinResult()
        {
        }

        public LobbyJoinResult(LobbyStateModel state)
        {
            this.state = state;
        }

        public LobbyStateModel State
        {
            get { return state; }
        }

        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.Write("state", state);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            // Reads the nested model under "state", the key Serialize writes it under, after the
            // base class has read its own fields.
            state = parser.Read<LobbyStateModel>("state");
        }
    }
}
