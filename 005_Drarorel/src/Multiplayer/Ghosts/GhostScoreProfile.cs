/*
 * Links a ghost score to the ids of its game profile and its match profile, serialized as two
 * 64-bit values under the keys "gameProfileID" and "matchProfileID".
 */
using System;

using Drarorel.Multiplayer;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Ghosts
{
    public class GhostScoreProfile : Serializable
    {
        /// <summary>
        /// The fields are protected and have no public setters, so after construction only
        /// subclasses or Deserialize change them.
        /// </summary>
        protected long                          gameProfileID;
        protected long                          matchProfileID;

        public GhostScoreProfile()
        {
        }
        public GhostScoreProfile(long gameProfileID, long matchProfileID)
        {
            this.gameProfileID = gameProfileID;
            this.matchProfileID = matchProfileID;
        }

        public long GameProfileID   
        {
            get { return gameProfileID; }
        }
        public long MatchProfileID
        {
            get { return matchProfileID; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("gameProfileID", gameProfileID);
            builder.Write("matchProfileID", matchProfileID);
        }
        public override void Deserialize(Parser parser)
        {
            gameProfileID = parser.ReadInt64("gameProfileID");
            matchProfileID = parser.ReadInt64("matchProfileID");
        }
    }
}
