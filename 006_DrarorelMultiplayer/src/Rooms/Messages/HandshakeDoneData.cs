/*
 * A room message that carries only a match id, written and read under the key "matchID".
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using System;


namespace Drarorel.Multiplayer.Rooms.Messages
{
    [Serializable]
    public class HandshakeDoneData : Serializable
    {
        private string matchID;

        public HandshakeDoneData()
        {

        }

        public string MatchID
        {
            get { return matchID; }
            set { matchID = value; }
        }

        public override void Deserialize(Parser parser)
        {
            matchID = parser.ReadString("matchID", false);
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("matchID", matchID);
        }
    }
}
