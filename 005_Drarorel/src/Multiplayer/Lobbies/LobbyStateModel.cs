/*
 * Lobby state for a join: a timeout and a group name, serialized under "timeout" and "group".
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Lobbies
{
    public class LobbyStateModel : Serialization.Serializable
    {
        private TimeSpan timeout;
        /// <summary>
        /// Group has no property; it is set only by the constructor or by Deserialize, and it
        /// leaves only through Serialize.
        /// </summary>
        private string group;

        public LobbyStateModel()
        {
        }

        public LobbyStateModel(TimeSpan timeout, string group)
        {
            this.timeout = timeout;
            this.group = group;
        }

        public TimeSpan Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("timeout", timeout);
            builder.Write("group", group);
        }

        public override void Deserialize(Parser parser)
        {
            timeout = parser.ReadTimeSpan("timeout");
            group = parser.ReadString("group", false);
        }
    }
}
