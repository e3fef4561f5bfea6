/*
 * Base match profile for ghost games that writes and reads no fields, leaving any data to
 * subclasses.
 */
using System;

using Drarorel.Multiplayer;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Ghosts
{
    public class GhostMatchProfile : Serializable
    {
        public GhostMatchProfile()
        {
        }

        public override void Serialize(Builder builder)
        {
        }
        public override void Deserialize(Parser parser)
        {
        }
    }
}
