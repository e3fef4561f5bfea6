/*
 * A room message that moves one ball, named by a byte id, to an integer-vector position.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Tables;
using Drarorel.Serialization;
using System;

namespace Drarorel.Multiplayer.Rooms.Messages
{
    [Serializable]
    public class BallMoveData : Serializable
    {
        /// <summary>
        /// A byte, so ids run from 0 to 255; it is read back with ReadByte to match.
        /// </summary>
        private byte ballID;
        private Vector2i position;

        public BallMoveData()
        {

        }

        public byte BallId
        {
            get { return ballID; }
            set { ballID = value; }
        }

        public Vector2i Position
        {
            get { return position; }
            set { position = value; }
        }

        public override void Deserialize(Parser parser)
        {
            ballID = parser.ReadByte("ballID");
            position = parser.Read<Vector2i>("position");
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("ballID", ballID);
            builder.Write("position", position);
        }
    }
}
